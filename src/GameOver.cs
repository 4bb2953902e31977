using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameOver : MonoBehaviour
{
    private class GameOverData
    {
        public bool showAsWinner;
        public bool showP1Winner; // Used to determine which faction icon to play the animation on
        public bool resigned;
        public string displayText;
        public string playerName1;
        public string playerName2;
        public FactionSkinSelection faction1;
        public FactionSkinSelection faction2;
        public int score1;
        public int score2;
    }

    public class CoinsData
    {
        public int earned;
        public int completion;
        public int matchBonus;
        public bool doubleCoins;
    }

    public UIPanel gamePanel;
    public UILabel playerLabel;
    public UILabel scoreLabel1;
    public UILabel scoreLabel2;
    public UILabel player1;
    public UILabel player2;
    public UITextureInstanced icon1;
    public UITextureInstanced icon2;
    public UISprite iconOverlay1;
    public UISprite iconOverlay2;
    public Animation winnerAnim;
    public Animation loserAnim;
    public TweenStarter tweenStarterOnline;
    public TweenStarter tweenStarterOffline;
    public GameObject confetti;
    public GameObject contentOnline;
    public GameObject contentOffline;

    public string spriteOverlayWin = "i_Winner";
    public string spriteOverlayLose = "i_Loser";

    public AudioClip audioWin;
    public AudioClip audioLose;

    public GameObject rematchButton;
    public GameObject quitButtonOnline;
    public GameObject quitButtonSinglePlayer;

    public List<GameOverCoinItem> coinItems = new List<GameOverCoinItem>();
    private CoinsData SinglePlayerCoinData = null;


    void Awake()
    {
        NotificationCenter.AddListener(OnGameOver, NotificationType.OnGameOver);
        NotificationCenter.AddListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);

        RewindAnims();
        DisableChildren();
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveListener(OnGameOver, NotificationType.OnGameOver);
        NotificationCenter.RemoveListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
    }

    void RewindAnims()
    {
        loserAnim.Rewind();
        loserAnim.Play();
        loserAnim.Sample();
        loserAnim.Stop();
        winnerAnim.Rewind();
        winnerAnim.Play();
        winnerAnim.Sample();
        winnerAnim.Stop();
    }

    IEnumerator TestGameOver()
    {
        yield return new WaitForSeconds(2.0f);

        Game.GameType gameType = Game.CurrentGameType;
        GameOverData gameOverData = new GameOverData();

        gameOverData.showAsWinner = true;
        gameOverData.showP1Winner = false;
        gameOverData.resigned = false;
        gameOverData.displayText = "Anglon WINS!";

        gameOverData.playerName1 = "Sam";
        gameOverData.playerName2 = "Anglon";

        gameOverData.faction1 = new FactionSkinSelection(2, 0);
        gameOverData.faction2 = new FactionSkinSelection(3, 0);

        gameOverData.score1 = 19;
        gameOverData.score2 = 21;

        CoinsData coinData = new CoinsData();
        coinData.earned = 15;
        coinData.completion = 25;
        coinData.matchBonus = 50;
        coinData.doubleCoins = true;

        StartCoroutine(LayoutGameOver(gameOverData, coinData, Game.GameType.SinglePlayer));
    }

    void OnGameOver(Notification notify)
    {
        TurnManager turnManager = notify.userInfo as TurnManager;
        CoinsData coinData = null;
        Game.GameType gameType = Game.CurrentGameType;
        GameOverData gameOverData = new GameOverData();

        gameOverData.showAsWinner = true;
        gameOverData.resigned = false;
        gameOverData.displayText = string.Empty;

        gameOverData.playerName1 = Game.PlayerName1;
        gameOverData.playerName2 = Game.PlayerName2;

        gameOverData.faction1 = Game.Faction1;
        gameOverData.faction2 = Game.Faction2;

        gameOverData.score1 = turnManager.scoreManager.GetScoreForPlayer(true);
        gameOverData.score2 = turnManager.scoreManager.GetScoreForPlayer(false);

        gameOverData.showP1Winner = gameOverData.score1 > gameOverData.score2;

#if !NO_ONLINE
        if (gameType == Game.GameType.Online)
        {
            coinData = GetOnlineGameCoins();
            gameOverData.showAsWinner = Game.OnlineGameInstance.IsWinner;

            bool winnerIsP1 = Game.OnlineGameInstance.winner == 0;
            gameOverData.showP1Winner = winnerIsP1;

            gameOverData.displayText = gameOverData.showAsWinner ? "YOU WIN!" : "YOU LOST...";
            if (Game.OnlineGameInstance.resigned)
            {
                gameOverData.resigned = true;
                string playerName = winnerIsP1 ? Game.PlayerName2 : Game.PlayerName1;
                gameOverData.displayText += "\n(" + playerName + " resigned)";
            }
        }
        else 
#endif
        if (gameType == Game.GameType.TwoPlayer)
        {
            bool winnerIsPlayer1 = turnManager.scoreManager.WinnerIndex == 0;
            string playerName = winnerIsPlayer1 ? Game.PlayerName1 : Game.PlayerName2;
            gameOverData.displayText = playerName + " WINS!";
        }
        else
        {
            SinglePlayerCoinData = coinData = GetSinglePlayerCoins();

            bool didWin = turnManager.scoreManager.WinnerIndex == 0;
            gameOverData.showAsWinner = didWin;
            gameOverData.displayText = didWin ? "YOU WIN!" : "YOU LOST...";
        }

        bool isOnlineGame = gameType == Game.GameType.Online;
        bool isSinglePlayer = gameType == Game.GameType.SinglePlayer;
        rematchButton.EnableWidgetsNGUI(isOnlineGame);
        quitButtonOnline.EnableWidgetsNGUI(isOnlineGame);
        quitButtonSinglePlayer.EnableWidgetsNGUI(isSinglePlayer);

        StartCoroutine(LayoutGameOver(gameOverData, coinData, gameType));
    }

    CoinsData GetSinglePlayerCoins()
    {
        TurnManager tm = TurnManager.instance;
        bool didWin = tm.scoreManager.WinnerIndex == 0;

        CoinsData data = new CoinsData();

        // Earned.
        data.earned = tm.numPerfectLaunchesP1 * 5;

        // Completion
        data.completion = didWin ? 25 : 10;

        // Match Bonus (Each round completed + random amount from 0-9)
        data.matchBonus = Mathf.Min(tm.round * 10, 40) + Random.Range(0, 10);

        // Double coins
        TreasureDefinition doublerDef = TreasuresList.GetTreasureForIdentifier("com.calvevan.eotw.coin_doubler");
        data.doubleCoins = doublerDef.IsOwned;

        return data; 
    }

    CoinsData GetOnlineGameCoins()
    {
        ServerGameInstance gameInstance = Game.OnlineGameInstance;
        CoinsData coinData = new CoinsData();

        bool isOwner = gameInstance.IsOwner;

        coinData.doubleCoins = isOwner ? gameInstance.coinsDoubled1 : gameInstance.coinsDoubled2;
        coinData.earned = isOwner ? gameInstance.earnedCoins1 : gameInstance.earnedCoins2;
        coinData.completion = isOwner ? gameInstance.completionCoins1 : gameInstance.completionCoins2;
        coinData.matchBonus = gameInstance.matchBonusCoins;

        bool isWinner = gameInstance.IsWinner;
        if (gameInstance.resigned && isWinner == false)
        {
            coinData.matchBonus = 0;
        }
        return coinData;
    }

    IEnumerator LayoutGameOver(GameOverData gameOverData, CoinsData coinData, Game.GameType gameType)
    {
        bool showAsWinner = gameOverData.showAsWinner;
        bool p1Winner = gameOverData.showP1Winner;

        gamePanel.enabled = false;

        playerLabel.text = gameOverData.displayText;

        player1.text = gameOverData.playerName1;
        player2.text = gameOverData.playerName2;

        scoreLabel1.text = gameOverData.score1.ToString();
        scoreLabel2.text = gameOverData.score2.ToString();

        icon1.SetTexture(gameOverData.faction1.skin.icon);
        icon2.SetTexture(gameOverData.faction2.skin.icon);

        iconOverlay1.spriteName = p1Winner ? spriteOverlayWin : spriteOverlayLose;
        iconOverlay2.spriteName = !p1Winner ? spriteOverlayWin : spriteOverlayLose;

        iconOverlay1.MakePixelPerfect();
        iconOverlay2.MakePixelPerfect();

        if (AudioSettings.SoundsEnabled)
        {
            AudioClip audioClip = showAsWinner ? audioWin : audioLose;
            audio.PlayOneShot(audioClip);
        }

        gameObject.SetActiveRecursively(true);

        Animation animToPlay = showAsWinner ? winnerAnim : loserAnim;
        animToPlay.Play();

        Animation otherAnim = showAsWinner ? loserAnim : winnerAnim;
        otherAnim.gameObject.SetActiveRecursively(false);

        if (!showAsWinner)
        {
            confetti.SetActiveRecursively(false);
        }

        bool hasCoinsToShow = coinData != null;

        GameObject contentToDisable = (hasCoinsToShow) ? contentOffline : contentOnline;
        contentToDisable.SetActiveRecursively(false);

        TweenStarter tween = (hasCoinsToShow) ? tweenStarterOnline : tweenStarterOffline;
        tween.Play(true);


        if (hasCoinsToShow)
        {
            for (int i = 0; i < coinItems.Count; i++)
            {
                coinItems[i].LayoutForCoinData(coinData, showAsWinner, gameOverData.resigned, i);
            }
        }

        // Wait until the game over screen animates in before playing sounds & voices
        yield return new WaitForSeconds(1.0f);

        if (AudioSettings.VoicesEnabled)
        {
            if (showAsWinner)
            {
                Announcer.PlayYouWin();
                yield return new WaitForSeconds(2.0f);

                Faction winningFaction = p1Winner ? gameOverData.faction1.faction : gameOverData.faction2.faction;
                winningFaction.Voices.WinGame.PlayRandom(audio);
            }
            else
            {
                Announcer.PlayYouLose();
                yield return new WaitForSeconds(2.5f);

                Faction losingFaction = p1Winner ? gameOverData.faction2.faction : gameOverData.faction1.faction;
                losingFaction.Voices.LoseGame.PlayRandom(audio);
            }
        }
    }

    void OnReturnMainMenu(Notification notify)
    {
        RewindAnims();
        DisableChildren();
        gamePanel.enabled = true;

        if (SinglePlayerCoinData != null)
        {
            UpdateCurrency();
            SinglePlayerCoinData = null;
        }
    }

    private void UpdateCurrency()
    {
        CoinsData coinData = SinglePlayerCoinData;

        int totalCoins = coinData.matchBonus + coinData.earned + coinData.completion;
        if (coinData.doubleCoins)
        {
            totalCoins *= 2;
        }

        if (Server.IsLoggedIn)
        {
            Currency.AddToLocalCount(totalCoins);
            OfflinePurchaseCache.SyncOfflinePurchasesAndUnlocks(false);
        }
        else
        {
            Currency.Count += totalCoins;
        }

        AnalyticsHelper.PostAcquireCoinsAnalytics(coinData.earned, coinData.matchBonus, totalCoins, true);

    }

    void DisableChildren()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActiveRecursively(false);
        }
    }

    void OnClickRematch()
    {
        if (Game.IsOnlineGame == false)
            return;

        Server.Instance.StartCoroutine(SetupForRematch());
    }

    IEnumerator SetupForRematch()
    {
        string userToInvite = Game.OnlineGameInstance.OtherUser;
        Game.HideGame(false);

        while (MainMenu.IsVisible == false)
        {
            yield return null;
        }

        ServerGameInvite.StartGameWithInvite(userToInvite);
    }

    void OnClickBackground()
    {
        tweenStarterOnline.SkipToEnd();
        tweenStarterOffline.SkipToEnd();

    }
}
