/// <summary>
/// Holds the player's coin count in a static cache, backed by a value in SecurePrefs while not
/// logged in to the server. Setting Count notifies countChangedDelegate and, when logged out,
/// writes the new value to prefs. Reading Count while logged out loads the stored value once first.
/// </summary>
public static class Currency
{
	private const string PREFS_KEY_LOCAL_CURRENCY = "cached_currency";
	public delegate void CurrencyCountChanged(int newCount);
	public static CurrencyCountChanged countChangedDelegate;
	
	private static bool hasLoadedCurrency = false;
	
	private static int count = 0;
	public static int Count
	{
		get {
			// Only a logged-out read loads the stored count, and only the first such read does it.
			if (!Server.IsLoggedIn && !hasLoadedCurrency) {
				RevertToLocalCount();
				hasLoadedCurrency = true;
			}
			return Currency.count;
		}
		
		set {
			if (count == value) {
				return;
			}
			
			count = value;
			
			if (!Server.IsLoggedIn) {
				SetLocalCount(count);
			}
			
			CallDelegate();
		}
	}
	
	public static string FormatCurrencyCount( int c )
	{
		// Formats the string so there are commas inbetween thousands of coins
		string result = string.Format( "{0:n0}", c );
		return result;
	}
	
	public static int GetLocalCurrencyCount()
	{
		return SecurePrefs.GetInt(PREFS_KEY_LOCAL_CURRENCY, 0);
	}
	
	public static void AddToLocalCount(int c)
	{
		int local = GetLocalCurrencyCount();
		// Changes only the stored value; the cached count and listeners are untouched until
		// RevertToLocalCount runs.
		SetLocalCount(local + c);
	}

	public static void RevertToLocalCount()
	{
		count = GetLocalCurrencyCount();
		CallDelegate();
	}

	public static void ClearLocalCount()
	{
		SetLocalCount(0);
	}
	
	private static void CallDelegate()
	{
		if (countChangedDelegate != null) {
			countChangedDelegate(count);
		}
	}

	private static void SetLocalCount(int c)
	{
		// Negative values are stored as zero, e.g. adding -50 to a stored 30 saves 0.
		c = UnityEngine.Mathf.Max(0, c);
		
		SecurePrefs.SetInt(PREFS_KEY_LOCAL_CURRENCY, c);
		SecurePrefs.Save();
	}
}
