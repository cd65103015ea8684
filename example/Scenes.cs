// The scenes "Splash" and "Main", built in code as the engine would load them from the scene files:
// each [SerializeField] field is set by reflection, as the engine's loader does. Art and sounds are
// named blanks.
using System;
using System.Linq;
using System.Reflection;
using Tallavo;
using Tallavo.WWTBACS;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.Register("Splash", Splash);
        SceneManager.Register("Main", MainScene);
    }

    static void Splash()
    {
        GameObject loading = Obj("Loading");
        Add<CanvasGroup>(loading, "alpha", 0f, "blocksRaycasts", false);
        Add<LoadingHandler>(loading, "loadingIcon", Obj("LoadingIcon", loading).transform);

        GameObject splash = Obj("Splash");
        SplashImage[] images =
        {
            Make<SplashImage>("image", Art<Sprite>("StudioLogo"), "duration", 1f),
            Make<SplashImage>("image", Art<Sprite>("GameLogo"), "duration", 1f)
        };
        Add<SplashScreen>(splash, "splashImages", images, "sceneToLoad", "Main", "container", Add<Image>(Obj("SplashImage", splash)));
    }

    static void MainScene()
    {
        // BGM 0 no target, 1 forest, 2 quiz; SFX 0 to 10 as the handlers play them.
        GameObject cc = Obj("CCHandler");
        SoundHandler sound = Add<SoundHandler>(cc, "BGMClips", Clips("BGM", 3), "SFXClips", Clips("SFX", 11),
            "BGMSource", Add<AudioSource>(Obj("BGMSource", cc)), "SFXSource", Add<AudioSource>(Obj("SFXSource", cc)));
        Add<CCHandler>(cc).soundHandler = sound;

        GameObject settings = Obj("Settings");
        InGameConfiguration config = Add<InGameConfiguration>(settings);
        Toggle language = Add<Toggle>(Obj("LanguageToggle", settings));
        language.isOn = true;
        language.onValueChanged.AddListener(_ => config.ChangeLanguage(language));
        Toggle mute = Add<Toggle>(Obj("MuteToggle", settings));
        mute.onValueChanged.AddListener(_ => config.SetSoundMute(mute));

        Forest();
        Quiz();
    }

    static void Forest()
    {
        TallavoImageTargetBehaviour target = Add<TallavoImageTargetBehaviour>(Obj("ForestTarget"));
        GameObject diorama = Obj("Diorama", target.gameObject);
        diorama.transform.position = new Vector3(0f, 5f, 15f);
        Add<Typhoon>(Obj("Typhoon", diorama));

        GameObject ui = Obj("ForestUI");
        GameObject start = Obj("ForestStartPanel", ui), play = Obj("ForestPlayPanel", ui, false);
        GameObject win = Obj("WinPanel", ui, false), lose = Obj("LosePanel", ui, false), pause = Obj("PausePanel", ui, false);
        GameObject countdown = Obj("CountdownPanel", ui, false), reload = Obj("ReloadPanel", play, false);
        Title(start, "Lindungi hutan dari penebang!", "Protect the forest from the lumberjacks!");
        Title(win, "Hutan selamat!", "The forest is safe!");
        Title(lose, "Hutan habis ditebang.", "The forest is gone.");
        Title(pause, "Jeda: arahkan kamera ke gambar.", "Paused: point the camera at the picture.");

        ForestryHandler forest = Add<ForestryHandler>(Obj("ForestryHandler"));
        var trees = new GameObject[10];
        for (int i = 0; i < trees.Length; i++)
        {
            trees[i] = Obj("Tree", diorama);
            trees[i].transform.position = diorama.transform.position + new Vector3(4f * (float)Math.Cos(i * Math.PI / 5), 0f, 4f * (float)Math.Sin(i * Math.PI / 5));
            Add<DamageableTree>(trees[i], "Handler", forest);
        }

        var lumberJack = new GameObject("LumberJack", true);
        Add<LumberJackController>(lumberJack, "m_Health", 2);
        Add<Animator>(lumberJack);
        Add<BoxCollider>(lumberJack, "size", new Vector3(2f, 3f, 2f));
        Add<Renderer>(lumberJack);
        var bullet = new GameObject("Bullet", true);
        Add<Rigidbody>(bullet);
        Add<Bullet>(bullet);
        GameObject camera = Obj("Camera");
        camera.transform.position = new Vector3(0f, 8f, 0f);

        Set(forest, "startingPanel", start, "playPanel", play, "goodEndPanel", win, "badEndPanel", lose, "pausePanel", pause,
            "trees", trees, "scoreText", Text("ScoreText", win), "countdownPanel", countdown,
            "countdownText", Text("CountdownText", countdown), "countdownAnim", Add<Animator>(countdown), "targetBehaviour", target,
            "enemyCountText", Text("EnemyCountText", play, "0"), "treeCountText", Text("TreeCountText", play),
            "diorama", diorama.transform, "enemyPrefab", new[] { lumberJack }, "waves", new[] { 2, 2 }, "wavesDelay", new[] { 0f, 3f },
            "shootAnchor", camera.transform, "bulletPrefab", bullet, "bulletCountText", Text("BulletText", play, "10 / 10"),
            "shootPowerBar", Add<Image>(Obj("ShootPowerBar", play), "fillAmount", 0f),
            "reloadPanel", reload, "reloadBar", Add<Image>(Obj("ReloadBar", reload), "fillAmount", 0f));
    }

    static void Quiz()
    {
        TallavoImageTargetBehaviour target = Add<TallavoImageTargetBehaviour>(Obj("QuizTarget"));
        GameObject ui = Obj("QuizUI");
        GameObject start = Obj("QuizStartPanel", ui), play = Obj("QuizPlayPanel", ui, false), end = Obj("QuizEndPanel", ui, false);
        Title(start, "Kuis sahabat hutan", "Friends of the forest quiz");
        Title(end, "Skor kamu", "Your score");
        GameObject marks = Obj("QuestionMarks", play), block = Obj("QuestionBlock", play);
        GameObject panel = Obj("QuestionPanel", play, false), ok = Obj("OkNotice", panel, false), detail = Obj("DetailPanel", play, false);

        var mark = new GameObject("QuestionMark", true);
        Add<WWTBACSQuestionMark>(mark);

        WWTBACSOptionUI options = Add<WWTBACSOptionUI>(panel);
        options.questionText = Text("QuestionText", panel);
        options.optionText = new TextMeshProUGUI[4];
        options.questionToggle = new Toggle[4];
        var highlights = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            int option = i;
            options.optionText[i] = Text($"Option{i + 1}Text", panel);
            options.questionToggle[i] = Add<Toggle>(Obj($"Option{i + 1}Toggle", panel));
            options.questionToggle[i].onValueChanged.AddListener(_ => options.OptionValueChange(option));
            highlights[i] = Obj($"Option{i + 1}Highlight", panel, false);
        }

        WWTBACSQuestion[] questions =
        {
            Question(0, "Apa yang dihasilkan pohon untuk kita hirup?", "What do trees give us to breathe?",
                "Oksigen", "Oxygen", "Asap", "Smoke", "Debu", "Dust", "Garam", "Salt",
                "Daun membuat oksigen dengan bantuan cahaya matahari.", "Leaves make oxygen with the help of sunlight."),
            Question(2, "Apa akibat hutan yang gundul?", "What happens when a forest is cleared?",
                "Udara lebih bersih", "Cleaner air", "Hewan bertambah", "More animals", "Banjir dan tanah longsor", "Floods and landslides",
                "Tidak ada", "Nothing", "Akar pohon menahan tanah dan air hujan.", "Tree roots hold the soil and the rain."),
            Question(1, "Apa yang bisa kita lakukan untuk hutan?", "What can we do for the forest?",
                "Membakar sampah", "Burn rubbish", "Menanam pohon", "Plant trees", "Menebang pohon", "Cut trees down",
                "Berburu hewan", "Hunt animals", "Setiap pohon baru membantu hutan tumbuh kembali.", "Every new tree helps the forest grow back.")
        };
        for (int q = 0; q < questions.Length; q++)
            Add<WWTBACSQuestionObject>(Obj($"QuestionObject{q + 1}", target.gameObject), "questionID", q).transform.position = new Vector3(2f * q, 0f, 0f);

        LangString[] scoreMessages =
        {
            Lang("Ayo belajar lagi!", "Keep learning!"), Lang("Lumayan!", "Not bad!"), Lang("Hebat!", "Great!"), Lang("Sempurna!", "Perfect!")
        };
        Add<WWTBACSHandler>(Obj("WWTBACSHandler"), "startingPanel", start, "playPanel", play, "endingPanel", end,
            "questionMarkPrefab", mark, "basePanel", marks.transform, "scoreText", Text("QuizScoreText", end),
            "okNotice", ok, "okAnim", Add<Animator>(ok), "questionAnim", Add<Animator>(panel), "targetBehaviour", target,
            "questionBlock", block, "finishMessageText", Text("FinishMessageText", end), "scoreMessage", scoreMessages,
            "questions", questions, "optionUI", options, "questionUIPanel", panel, "answerHighlights", highlights,
            "detailPanel", detail, "answerValueText", Text("AnswerValueText", detail), "detailText", Text("DetailText", detail),
            "detailThumbnail", Add<Image>(Obj("DetailThumbnail", detail)), "rightMessageIND", "Benar!", "rightMessageENG", "Right!",
            "wrongMessageIND", "Salah. Jawabannya: ", "wrongMessageENG", "Wrong. The answer is: ");
    }

    /// <summary>
    /// The texts are the question, its four options and the detail, each in Indonesian, then English.
    /// </summary>
    public static WWTBACSQuestion Question(int answer, params string[] texts) =>
        Make<WWTBACSQuestion>("questionText", Lang(texts[0], texts[1]),
            "options", Enumerable.Range(1, 4).Select(i => Lang(texts[2 * i], texts[2 * i + 1])).ToArray(),
            "detail", Lang(texts[10], texts[11]), "AnswerIndex", answer, "detailThumbnail", Art<Sprite>("Detail"));

    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    public static TextMeshProUGUI Text(string name, GameObject parent, string text = "")
    {
        TextMeshProUGUI shown = Add<TextMeshProUGUI>(Obj(name, parent));
        shown.text = text;
        return shown;
    }

    static void Title(GameObject panel, string indonesian, string english) =>
        Add<TextConfig>(Text(panel.name + "Title", panel).gameObject, "Indonesia", indonesian, "English", english);

    static LangString Lang(string indonesian, string english) => Make<LangString>("Indonesia", indonesian, "English", english);

    static T Art<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    static Array Clips(string prefix, int count)
    {
        Type clipInfo = typeof(SoundHandler).Assembly.GetType("ClipInfo");
        Array clips = Array.CreateInstance(clipInfo, count);
        for (int i = 0; i < count; i++)
            clips.SetValue(Set(Activator.CreateInstance(clipInfo), "clipName", prefix + i, "clip", Art<AudioClip>(prefix + i)), i);
        return clips;
    }

    /// <summary>
    /// Adds a component and sets its fields from pairs of name and value.
    /// </summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component, new() => Set(go.AddComponent<T>(), fields);

    static T Make<T>(params object[] fields) => (T)Set<object>(Activator.CreateInstance<T>(), fields);

    public static T Set<T>(T target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingFieldException(target.GetType().Name, (string)fields[i]);
            field.SetValue(target, fields[i + 1]);
        }
        return target;
    }
}
