/*
 * Race tests on top of SoloRace, whose helpers start a single race and drive it (NearMiss,
 * CrashPastStart, Throttle, PlaceCar). They check scoring, crashes and the one rewarded-video
 * continue a race allows, from Chartboost or Unity Ads. They also cover pausing and restarting,
 * tilt steering, achievements, sharing, the horn boost and background pausing. Each test starts
 * from default settings, which is why the final coin total is compared against DefaultCoins.
 */
using System.IO;
using ChartboostSDK;
using Racing;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class SoloRaceTests : SoloRace
{
    [Fact]
    public void ARaceCountsDownScoresANearMissCrashesContinuesByVideoAndPaysItsCoins()
    {
        // The countdown is already over when the test body runs.
        Assert.Equal(0, Manager.Countdown);
        NearMiss();
        Assert.Equal(5, Manager.Score);
        Assert.Equal("+5", Gui.agu.text);

        // A rewarded video must be loaded before the crash for the continue offer (aig) to appear.
        Chartboost.LoadRewardedVideo(CBLocation.GameOver);
        CrashPastStart();
        Assert.True(Gui.aig.activeSelf);
        Touch(Gui.aih);
        Scenes.Frame();
        Assert.True(Bike.bodyObject.activeSelf);
        Assert.Equal(GameManager.GameState.Playing, Manager.State);
        Assert.Equal(1f, Time.timeScale);

        // Only one continue a race: the next crash ends it.
        Chartboost.LoadRewardedVideo(CBLocation.GameOver);
        CrashPastStart();
        Assert.Equal(GameManager.GameState.Finished, Manager.State);
        Assert.False(Gui.aig.activeSelf);
        Assert.True(Gui.ahz.activeSelf);
        Assert.True(Manager.Score >= 5);
        // Coins are the score times 2.85, truncated. A score of 5 gives 14.25, which pays 14.
        Assert.Equal((int)(Manager.Score * 2.85f), Manager.Coins);
        Assert.Equal(GameSettings.DefaultCoins + Manager.Coins, GameSettings.Coins);
        Assert.Equal(Manager.Coins.ToString(), Gui.aib.text);
    }

    [Fact]
    public void AFastImpactCrashesAndASlowOneKnocks()
    {
        Throttle(100f);
        float speed = Bike.currSpeed;
        // The bike is slowed to under 70% of its speed yet keeps its body, which is the knock. The
        // car is then disabled so it cannot touch the crash below.
        CarAI car = PlaceCar(0f, 3f, 70f);
        Scenes.Run(0.5f);
        Assert.True(Bike.bodyObject.activeSelf);
        Assert.True(Bike.currSpeed < speed * 0.7f);
        Assert.Contains("play hit", EngineHost.Log);
        car.gameObject.SetActive(false);

        CrashPastStart();
        Assert.False(Bike.bodyObject.activeSelf);
        Assert.Contains("play elim", EngineHost.Log);
        Assert.Contains(EngineHost.Log, line => line.StartsWith("clip explosion"));
        Assert.Equal(GameManager.GameState.Finished, Manager.State);
    }

    [Fact]
    public void UnityAdsContinuesWhenOnlyItHasAVideo()
    {
        // Only Unity Ads has a video here, and the watch tap (aih) still continues the race.
        Advertisement.Load("rewardedVideoZone");
        CrashPastStart();
        Touch(Gui.aih);
        Scenes.Frame();
        Assert.True(Bike.bodyObject.activeSelf);
        Assert.Equal(GameManager.GameState.Playing, Manager.State);
    }

    [Fact]
    public void DecliningTheVideoEndsTheRaceAndTheInterstitialFollowsTheResult()
    {
        Chartboost.LoadRewardedVideo(CBLocation.GameOver);
        CrashPastStart();
        // The offer freezes scene time until the player chooses.
        Assert.Equal(0f, Time.timeScale);
        Touch(Gui.aii);
        Assert.Equal(GameManager.GameState.Finished, Manager.State);
        Assert.True(AdmobHandler.BannerVisible);
        Assert.Equal(0, AdmobHandler.InterstitialsShown);
        // The interstitial is not shown on finishing, but it is shown within 1.1 s of scene time
        // afterwards.
        Scenes.Run(1.1f);
        Assert.Equal(1, AdmobHandler.InterstitialsShown);
    }

    [Fact]
    public void AVideoGoneByTheWatchTapEndsTheRaceUnpaused()
    {
        Chartboost.LoadRewardedVideo(CBLocation.GameOver);
        CrashPastStart();
        // The video is removed after the offer appears, so the watch tap must finish the race,
        // restore time and leave the app unpaused instead of hanging paused.
        Chartboost.Reset();
        Touch(Gui.aih);
        Assert.Equal(GameManager.GameState.Finished, Manager.State);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Manager.IsAppPaused);
    }

    [Fact]
    public void PauseShowsTheBannerAndRestartAsksFirst()
    {
        Touch(Gui.aha);
        Assert.Equal(GameManager.GameState.Paused, Manager.State);
        Assert.True(AdmobHandler.BannerVisible);
        Assert.Equal("GAME PAUSED", Gui.ahp.text);
        Touch(Gui.ahk);
        Assert.Equal(GameManager.GameState.Playing, Manager.State);
        Assert.False(AdmobHandler.BannerVisible);

        Touch(Gui.aha);
        Touch(Gui.ahm);
        Assert.True(Gui.ahu.activeSelf);
        Touch(Gui.ahx);
        // Restarting reloads the race, which is seen as GameManager.Instance changing to a new
        // object.
        GameManager before = Manager;
        RunUntil(() => GameManager.Instance != before, 2f);
        Assert.Equal(GameManager.GameState.Ready, Manager.State);
    }

    [Fact]
    public void TiltSteersOnlyWhileTheControlOptionIsOn()
    {
        float x = Bike.transform.position.x;
        EngineHost.SetAcceleration(new Vector3(1f, 0f, 0f));
        Scenes.Run(0.5f);
        // With the control option off, a full sideways tilt must not move the bike at all.
        Assert.Equal(x, Bike.transform.position.x);

        Touch(Gui.aha);
        Touch(Gui.aho);
        Touch(Gui.ajl);
        Assert.Equal("On", Gui.ajm.text);
        Touch(Gui.ajo);
        Touch(Gui.ahk);
        Scenes.Run(3f);
        // After 3 s of tilt with the option on, the bike stops exactly at the road edge.
        Assert.Equal(RoarCar.ROAD_HALF_WIDTH, Bike.transform.position.x);
    }

    [Fact]
    public void ATotalPast10kUnlocksItsAchievementAndPostsTheScore()
    {
        // The near miss and the crash carry the total from 9990 past 10000. Exactly one score, 5,
        // is posted.
        GameSettings.TotalDistance = 9990;
        NearMiss();
        CrashPastStart();
        Assert.True(GameSettings.TotalDistance >= 10000);
        Assert.Equal(100.0, Platform.AchievementProgress[Achievements.Distance10k]);
        Assert.Equal(new long[] { 5 }, Platform.Scores[Achievements.HighScores]);
    }

    [Fact]
    public void ShareOnTheResultSendsTheScreenshotFileWithASubjectAndLink()
    {
        CrashPastStart();
        Touch(Gui.aic);
        Scenes.Frame();
        AndroidJavaObject intent = Assert.Single(AndroidJavaObject.StartedActivities);
        Assert.Equal("android.intent.action.SEND", intent.Action);
        Assert.Equal("image/png", intent.Type);
        // The screenshot is sent as a file URI under persistentDataPath.
        Assert.Equal("file://" + Path.Combine(Application.persistentDataPath, "riding-screenshot.png"), intent.Extras["android.intent.extra.STREAM"].ToString());
        Assert.NotEmpty((string)intent.Extras["android.intent.extra.SUBJECT"]);
        Assert.StartsWith("https://", (string)intent.Extras["android.intent.extra.TEXT"]);
    }

    [Fact]
    public void TheHornSoundsAndBoostsAndABoostedNearMissCountsDouble()
    {
        // H is pressed in one frame and released in the next to sound the horn, which also starts
        // a boost.
        EngineHost.SetKey(KeyCode.H, true);
        Scenes.Frame();
        EngineHost.SetKey(KeyCode.H, false);
        Scenes.Frame();
        Assert.Contains("play horn", EngineHost.Log);
        Assert.True(Bike.BoostTime() > 0f);
        PlaceCar(3f, 40f, 0f);
        Scenes.Run(2f);
        // A near miss made during the boost scores 10 instead of the usual 5.
        Assert.Equal(10, Manager.Score);
    }

    [Fact]
    public void PastTheBoostTheHeldThrottleRidesAtTheTopSpeed()
    {
        Bike.transform.position = new Vector3(RoarCar.ROAD_HALF_WIDTH, 0f, Bike.transform.position.z);
        Throttle(Bike.maxSpeed);
        EngineHost.SetKey(KeyCode.UpArrow, true);
        Bike.Horn();
        Scenes.Run(Bike.boostDuration);
        Assert.True(Bike.currSpeed > Bike.maxSpeed);
        // Once the boost runs out, the held throttle settles the speed back to exactly maxSpeed
        // within 5 s.
        RunUntil(() => Bike.currSpeed == Bike.maxSpeed, 5f);
    }

    [Fact]
    public void TheAppGoingToTheBackgroundPausesTheRace()
    {
        // OnApplicationPause(true) is sent the way the engine does when the app goes to the
        // background.
        Gui.gameObject.SendMessage("OnApplicationPause", true);
        Assert.Equal(GameManager.GameState.Paused, Manager.State);
        Assert.True(Gui.agl.activeSelf);
    }
}
