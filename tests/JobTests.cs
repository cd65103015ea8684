using System;
using System.IO;
using System.Linq;
using Tallavo.WWTBACS;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in holds one scene for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as the example does, with "Splash", and plays through its typed commands.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Receives console writes once the constructor redirects Console; Heard reads and clears it.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Static settings are reset before LoadScene so each test starts in Indonesian, on the first
    /// music track, with audio unpaused.
    /// </summary>
    public JobTests()
    {
        Console.SetOut(output);
        Scenes.Register();
        // Reseeding the static generator gives every test the same random draws, whatever ran
        // before.
        UnityEngine.Random.InitState(0);
        InGameConfiguration.InterfaceLanguage = Language.Indonesia;
        SoundHandler.CurrentBGMIndex = 0;
        AudioListener.pause = false;
        SceneManager.LoadScene("Splash");
    }

    static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Host.Run(command);
    }

    static T Get<T>(string name) => Host.Find(name).GetComponent<T>();
    static string Text(string name) => Get<TextMeshProUGUI>(name).text;
    static bool Shown(string name) => Host.Find(name).activeInHierarchy;
    static LumberJackController[] LumberJacks() => UnityEngine.Object.FindObjectsOfType<LumberJackController>();

    /// <summary>
    /// Clearing after the read is why tests call Heard once just to discard earlier output.
    /// </summary>
    string[] Heard()
    {
        string[] lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        output.GetStringBuilder().Clear();
        return lines;
    }

    /// <summary>
    /// Nine seconds gets past the splash. The round then needs the forest target tracked, the start
    /// panel hidden and StartGame, after which the countdown shows 3.
    /// </summary>
    void StartRound()
    {
        Engine.Run(9f);
        Do("ForestTarget Track", "ForestStartPanel SetActive false", "ForestryHandler StartGame");
    }

    [Fact]
    public void SplashFadesEachImageThenShowsTheIndicatorWhileMainLoads()
    {
        // Half a second in, the first image is about half opaque; by 1.7 seconds it is fully
        // opaque, and 3 seconds later the second image shows.
        Engine.Run(0.5f);
        Image image = Get<Image>("SplashImage");
        Assert.InRange(image.color.a, 0.45f, 0.55f);
        Engine.Run(1.2f);
        Assert.True(image.color.a >= 1f);
        Assert.Equal("StudioLogo", image.sprite.name);
        Engine.Run(3f);
        Assert.Equal("GameLogo", image.sprite.name);

        float spin = Get<Transform>("LoadingIcon").rotation.eulerAngles.z;
        bool indicatorShown = false;
        // Steps frame by frame, sampling the indicator each time, until an object named CCHandler
        // exists.
        while (Engine.Objects.All(g => g.name != "CCHandler"))
        {
            Engine.Step();
            indicatorShown |= Get<CanvasGroup>("Loading").alpha == 1f;
        }
        Assert.True(indicatorShown);
        Assert.NotEqual(spin, Get<Transform>("LoadingIcon").rotation.eulerAngles.z);
        Assert.Equal(0f, Get<CanvasGroup>("Loading").alpha);
        Assert.Equal("Lindungi hutan dari penebang!", Text("ForestStartPanelTitle"));
    }

    [Fact]
    public void LanguageToggleSwitchesEveryTextAndKeepsAnEmptyOne()
    {
        Engine.Run(9f);
        GameObject partial = Scenes.Text("Partial", null, "Hutan").gameObject;
        partial.SetActive(false);
        // The English text is empty, and the check below expects Hutan to stay after switching, so
        // an empty translation keeps the current text.
        Scenes.Add<TextConfig>(partial, "Indonesia", "Hutan", "English", "");
        partial.SetActive(true);
        Do("LanguageToggle isOn false", "QuizPlayPanel SetActive true", "WWTBACSHandler StartGame", "QuestionMark(Clone) Open");
        Assert.Equal("Protect the forest from the lumberjacks!", Text("ForestStartPanelTitle"));
        Assert.Equal("Hutan", Text("Partial"));
        Assert.Equal("What do trees give us to breathe?", Text("QuestionText"));
        Assert.Equal("Oxygen", Text("Option1Text"));

        Do("LanguageToggle isOn true");
        Assert.Equal("Lindungi hutan dari penebang!", Text("ForestStartPanelTitle"));
    }

    [Fact]
    public void MuteTogglePausesAndResumesAllAudio()
    {
        Engine.Run(9f);
        Heard();
        // While muted, tracking the forest writes no play line; after unmuting only the quiz track
        // is heard.
        Do("MuteToggle isOn true", "ForestTarget Track");
        Assert.True(AudioListener.pause);
        Assert.Empty(Heard());

        Do("MuteToggle isOn false", "QuizTarget Track");
        Assert.False(AudioListener.pause);
        Assert.Equal(new[] { "BGMSource plays BGM2" }, Heard());
    }

    [Fact]
    public void MusicFollowsTheImageTargetsAndSkipsTheTrackPlaying()
    {
        Engine.Run(9f);
        Heard();
        // Five events give three lines: the repeated forest track and the final Lose play nothing
        // new.
        Do("ForestTarget Track", "ForestTarget Track", "QuizTarget Track", "QuizTarget Lose", "ForestTarget Lose");
        Assert.Equal(new[] { "BGMSource plays BGM1", "BGMSource plays BGM2", "BGMSource plays BGM0" }, Heard());
    }

    [Fact]
    public void ForestRoundCountsDownSendsWavesAndIsWonWithTheTreesLeft()
    {
        StartRound();
        Heard();
        Assert.Equal("3", Text("CountdownText"));
        Engine.Run(3f);
        // The three-second countdown sounds SFX6 twice and SFX7 once.
        Assert.Equal(new[] { "SFXSource plays SFX6", "SFXSource plays SFX6", "SFXSource plays SFX7" }, Heard());
        Assert.True(Shown("ForestPlayPanel"));
        Assert.False(Shown("CountdownPanel"));
        Engine.Run(15f);
        Assert.Equal(4, LumberJacks().Length);
        Assert.Equal("4", Text("EnemyCountText"));
        Assert.True(Get<ForestryHandler>("ForestryHandler").TreeCount < 10);

        Transform camera = Get<Transform>("Camera");
        // At most 100 one-second passes: aim at the first lumberjack that still has a BoxCollider,
        // charge 0.4 seconds, shoot, then wait 0.6 seconds.
        for (int i = 0; i < 100 && !Shown("WinPanel"); i++)
        {
            LumberJackController target = LumberJacks().FirstOrDefault(l => l.GetComponent<BoxCollider>() != null);
            if (target != null)
            {
                camera.LookAt(target.transform);
                Do("ForestryHandler PrepareShoot", "wait 0.4", "ForestryHandler Shoot");
            }
            Do("wait 0.6");
        }
        Assert.True(Shown("WinPanel"));
        // Ten points per tree left, so 7 trees give "70".
        Assert.Equal((Get<ForestryHandler>("ForestryHandler").TreeCount * 10).ToString(), Text("ScoreText"));
    }

    [Fact]
    public void ForestRoundIsLostWithNoTreeLeftThenReloadsAndResets()
    {
        StartRound();
        // One weak shot takes the magazine from 10 to 9. Then up to 3000 frames pass until the
        // lose panel shows.
        Do("wait 3", "ForestryHandler PrepareShoot", "wait 0.1", "ForestryHandler Shoot");
        Assert.Equal("9 / 10", Text("BulletText"));
        for (int i = 0; i < 3000 && !Shown("LosePanel"); i++)
            Engine.Step();
        Assert.True(Shown("LosePanel"));
        Assert.Equal("0", Text("ScoreText"));

        // 3.1 seconds after ResetGame the magazine, enemy count, panels and all ten trees are
        // back.
        Do("ForestryHandler ResetGame", "wait 3.1");
        Assert.Equal("10 / 10", Text("BulletText"));
        Assert.Equal("0", Text("EnemyCountText"));
        Assert.True(Shown("ForestStartPanel"));
        Assert.False(Shown("LosePanel"));
        Assert.Equal("10", Text("TreeCountText"));
        Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<DamageableTree>().Length);
    }

    [Fact]
    public void TreeFallsAfterFiveChops()
    {
        Engine.Run(9f);
        GameObject tree = Host.Find("Tree");
        // Four hits leave the tree up; the fifth deactivates it and the count drops from 10 to 9.
        for (int i = 0; i < 4; i++)
            tree.GetComponent<DamageableTree>().TakeDamage();
        Assert.True(tree.activeSelf);
        tree.GetComponent<DamageableTree>().TakeDamage();
        Assert.False(tree.activeSelf);
        Assert.Equal("9", Text("TreeCountText"));
    }

    [Fact]
    public void ShotsChargeHitKillAndEmptyTheMagazineIntoAReload()
    {
        StartRound();
        Engine.Run(7f);
        Heard();
        LumberJackController first = LumberJacks()[0];
        Do("Camera LookAt LumberJack(Clone)", "ForestryHandler PrepareShoot", "wait 0.4");
        // 0.4 seconds of charge fills the bar, and a full charge fires at a speed between 80 and
        // 83.
        Assert.True(Get<Image>("ShootPowerBar").fillAmount >= 1f);
        Do("ForestryHandler Shoot");
        Assert.InRange(Get<Rigidbody>("Bullet(Clone)").velocity.magnitude, 80f, 83f);
        Assert.Equal("9 / 10", Text("BulletText"));
        Do("wait 0.3");
        // The bullet is gone within 0.3 seconds. The first hit plays no sound; the second plays
        // SFX1 and sets Walk.
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Bullet(Clone)");
        Assert.Empty(Heard());

        Do("ForestryHandler PrepareShoot", "wait 0.4", "ForestryHandler Shoot", "wait 0.3");
        Assert.Equal(new[] { "SFXSource plays SFX1" }, Heard());
        Assert.Equal("Walk", Get<Animator>("LumberJack(Clone)").trigger);
        Engine.Run(5f);
        // A destroyed engine object compares equal to null.
        Assert.True(first == null);
        Assert.Equal(LumberJacks().Length.ToString(), Text("EnemyCountText"));

        // Two shots already fired plus eight more empty the magazine, 10 - 2 - 8 = 0. Charging
        // then opens the reload panel with a looping SFX9, and 3.1 seconds refill it.
        for (int i = 0; i < 8; i++)
            Do("ForestryHandler PrepareShoot", "wait 0.1", "ForestryHandler Shoot");
        Assert.Equal("0 / 10", Text("BulletText"));
        Do("ForestryHandler PrepareShoot");
        Assert.True(Shown("ReloadPanel"));
        Assert.Contains("SFXSource plays SFX9 (loop)", Heard());
        Engine.Run(3.1f);
        Assert.False(Shown("ReloadPanel"));
        Assert.Equal("10 / 10", Text("BulletText"));
    }

    [Fact]
    public void ShootingRefusesAReleaseWithoutChargeAndAReloadWhileChargingOrFull()
    {
        StartRound();
        Do("wait 3", "ForestryHandler Shoot", "ForestryHandler Reload");
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Bullet(Clone)");
        Assert.False(Shown("ReloadPanel"));

        // Reload is refused while charging, even with a bullet spent; after the release it opens
        // the panel.
        Do("ForestryHandler PrepareShoot", "wait 0.1", "ForestryHandler Shoot", "ForestryHandler PrepareShoot", "ForestryHandler Reload");
        Assert.False(Shown("ReloadPanel"));
        Do("ForestryHandler Shoot", "ForestryHandler Reload");
        Assert.True(Shown("ReloadPanel"));
    }

    [Fact]
    public void LostTargetPausesTheCountdownUntilSetPause()
    {
        StartRound();
        Do("ForestTarget Lose");
        Assert.True(Shown("PausePanel"));
        Engine.Run(3f);
        // Tracking again is not enough: the countdown stays at 3 until the pause panel is hidden
        // and SetPause false resumes it.
        Do("ForestTarget Track", "wait 2");
        Assert.Equal("3", Text("CountdownText"));

        Do("PausePanel SetActive false", "ForestryHandler SetPause false", "wait 3.2");
        Assert.False(Shown("CountdownPanel"));
        Assert.True(Shown("ForestPlayPanel"));
    }

    [Fact]
    public void PauseHoldsTheLumberJacksAndTheNextWave()
    {
        StartRound();
        Do("wait 7.5", "ForestTarget Lose", "wait 1");
        Vector3[] positions = LumberJacks().Select(l => l.transform.position).ToArray();
        string trees = Text("TreeCountText");
        Engine.Run(10f);
        Assert.Equal(2, positions.Length);
        Assert.Equal(positions, LumberJacks().Select(l => l.transform.position));
        Assert.Equal(trees, Text("TreeCountText"));
    }

    [Fact]
    public void QuizRecordsEachAnswerAndEndsWithTheScore()
    {
        Engine.Run(9f);
        // Option 2 is wrong. Answering highlights option 1, the right one, and after 4 seconds the
        // result names it.
        Do("QuizStartPanel SetActive false", "QuizPlayPanel SetActive true", "WWTBACSHandler StartGame", "QuestionMark(Clone) Open");
        Assert.Equal("Apa yang dihasilkan pohon untuk kita hirup?", Text("QuestionText"));
        Assert.Equal("Asap", Text("Option2Text"));
        Do("Option2Toggle isOn true");
        Assert.True(Shown("OkNotice"));
        Do("WWTBACSHandler AnswerQuestion");
        Assert.True(Shown("Option1Highlight"));
        Do("wait 4");
        Assert.Equal("Salah. Jawabannya: Oksigen", Text("AnswerValueText"));
        Assert.Equal("Daun membuat oksigen dengan bantuan cahaya matahari.", Text("DetailText"));
        Assert.Equal("Detail", Get<Image>("DetailThumbnail").sprite.name);

        Do("QuestionMark(Clone)#2 Open", "Option3Toggle isOn true", "WWTBACSHandler AnswerQuestion", "wait 4");
        Assert.Equal("Benar!", Text("AnswerValueText"));
        Assert.False(Shown("QuizEndPanel"));
        Do("QuestionMark(Clone)#3 Open", "Option2Toggle isOn true", "WWTBACSHandler AnswerQuestion", "wait 4");
        Assert.True(Shown("QuizEndPanel"));
        // Two right out of three, 66.7, shows as 67.
        Assert.Equal("67", Text("QuizScoreText"));
        Assert.Equal("Lumayan!", Text("FinishMessageText"));

        Do("WWTBACSHandler ResetGame");
        Assert.True(Shown("QuizStartPanel"));
        Assert.False(Shown("QuizEndPanel"));
    }

    [Fact]
    public void QuizScoreBandsEndAtFiftyEightyAndNinety()
    {
        Engine.Run(9f);
        WWTBACSHandler quiz = WWTBACSHandler.Instance;
        foreach ((int right, string message) in new[] { (5, "Ayo belajar lagi!"), (8, "Lumayan!"), (9, "Hebat!"), (10, "Sempurna!") })
        {
            // Each pass builds ten fresh questions with 0 as first argument. Answer 0 must count
            // as right, since right × 10 is expected (5 gives "50"), and the end texts follow from
            // SetAnswer alone.
            quiz.questions = Enumerable.Range(0, 10).Select(_ => Scenes.Question(0, Enumerable.Repeat("-", 12).ToArray())).ToArray();
            for (int i = 0; i < 10; i++)
                quiz.questions[i].SetAnswer(i < right ? 0 : 1);
            Assert.Equal((right * 10).ToString(), Text("QuizScoreText"));
            Assert.Equal(message, Text("FinishMessageText"));
        }
    }

    [Fact]
    public void TyphoonSpinsFiftyDegreesASecond()
    {
        Engine.Run(9f);
        float before = Get<Transform>("Typhoon").rotation.eulerAngles.z;
        Engine.Run(1f);
        Assert.Equal((before + 310f) % 360f, Get<Transform>("Typhoon").rotation.eulerAngles.z, 1);
    }
}
