/*
 * Holds one turn as exchanged with the server: the launch parameters, both players' boat positions
 * and scores, and powerup data. The Set methods fill these fields during play, and the Get methods
 * read them back. Equality and the hash code depend only on index, which is what lets the Union in
 * ServerGameInstance.ParseTurnData drop turns that are already cached.
 */
using System;
using UnityEngine;

public class TurnData {
  public TurnData() {}
  
  // member vars from server
  public int index;
  public LaunchData launchData;
  /// <summary>
  /// These default to empty arrays, so HasBoatWithId can loop over them without a null check unless
  /// SetBoatData was given null.
  /// </summary>
  public BoatData[] p1Boats = new BoatData[0];
  public BoatData[] p2Boats = new BoatData[0];
  public int score1;
  public int score2;
  public string powerupData = string.Empty;
  
  public struct LaunchData {
    public float position;
    public float power;
    public float direction;
    public float releaseX;
    public float releaseZ;
    public float forceRight;
    public float accuracy;
    public bool perfectLaunch;
  }
  
  public struct BoatData {
    public int id;
    public int score;
    public float x;
    public float y;
    public float rot;
  }
  
  /// <summary>
  /// This clears perfectLaunch, so SetPerfectLaunch must be called after it; accuracy and
  /// forceRight keep their earlier values. Only the x and z parts of releaseOffset are stored.
  /// </summary>
  public void SetLaunchData(float pow, float pos, float dir, Vector3 releaseOffset) {
    launchData.position = pos;
    launchData.power = pow;
    launchData.direction = dir;
    launchData.releaseX = releaseOffset.x;
    launchData.releaseZ = releaseOffset.z;
    launchData.perfectLaunch = false;
  }
  
  public void SetPerfectLaunch(bool wasPerfectLaunch) {
    launchData.perfectLaunch = wasPerfectLaunch;
  }

  public void SetForceRight(float accuracy, float forceRight) {
    this.launchData.accuracy = accuracy;
    this.launchData.forceRight = forceRight;
  }
  
  public void SetBoatData(BoatData[] newP1Boats, BoatData[] newP2Boats) {
    this.p1Boats = newP1Boats;
    this.p2Boats = newP2Boats;
  }
  
  public void SetScoreData(int score1, int score2) {
    this.score1 = score1;
    this.score2 = score2;
  }

  public static bool HasBoatWithId(BoatData[] boats, int boatId) {
    foreach (BoatData boat in boats) {
      if (boat.id == boatId) {
        return true;
      }
    }

    return false;
  }
  
  public float GetLaunchPosition() {
    return launchData.position;
  }
  
  public float GetLaunchPower() {
    return launchData.power;
  }
  
  public float GetLaunchDirection() {
    return launchData.direction;
  }

  public float GetAccuracy() {
    return launchData.accuracy;
  }
  
  public float GetLaunchForceRight() {
    return launchData.forceRight;
  }
  
  public bool WasPerfectLaunch() {
    return launchData.perfectLaunch;
  }
  
  /// <summary>
  /// The y value was never stored, so it always comes back as 0.
  /// </summary>
  public Vector3 GetReleaseOffset() {
    return new Vector3(launchData.releaseX, 0, launchData.releaseZ);
  }

  #region IEquatable implementation
  public override bool Equals(object obj) {
    TurnData other = obj as TurnData;
    return Equals(other);
  }
  public override int GetHashCode() {
    return index;
  }
  /// <summary>
  /// A null argument gives false, and so does a non-TurnData object passed through Equals(object),
  /// because the cast yields null.
  /// </summary>
  public bool Equals(TurnData other)  {
    if (other == null) {
      return false;
    }
    return (this.index == other.index);
  }
  #endregion
}
