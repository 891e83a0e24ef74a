/*
 * Exercises the services around the game: localization, fonts, encrypted prefs, analytics, link
 * buttons, billing, ads and notifications, play-mode switches, XML files, and the screen and popup
 * manager. Components are built by Make, which fills their fields on an inactive object and only
 * then activates it, so each one wakes with its settings in place. Printed captures what analytics
 * and the browser write to the console while an action runs. Most checks read the log lines
 * collected by the base class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Ads;
using UniAnalytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ScreenType = ScreensManager.ScreenType;

public class ServicesTests : GameTest
{
    /// <summary>A component on an inactive object, its fields set from JSON (' for ") as a scene file would, then woken.</summary>
    static T Make<T>(string json, Action<T> setup = null) where T : Component
    {
        GameObject gameObject = new GameObject(typeof(T).Name);
        // Inactive first: the component must not wake before its fields come from the JSON and the
        // setup call.
        gameObject.SetActive(false);
        T component = gameObject.AddComponent<T>();
        // Swapping ' for " lets the JSON be written inside C# strings without escapes.
        JsonUtility.FromJsonOverwrite(json.Replace('\'', '"'), component);
        setup?.Invoke(component);
        gameObject.SetActive(true);
        return component;
    }

    /// <summary>What the devices (analytics, browser) print meanwhile.</summary>
    static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            // Restored in finally, so a failing action doesn't leave later output going into the
            // discarded writer.
            Console.SetOut(console);
        }
        return writer.ToString();
    }

    [Fact]
    public void IntroTitleFollowsTheLanguage()
    {
        // Scene 0 is the intro.
        Open(0);
        Localization localization = Localization.Instance;
        Text title = Find<Text>("Title");
        int changes = 0;
        localization.OnLocalizationChange += () => changes++;
        Assert.Equal("Welcome to the tavern!", title.text);
        // A missing tag comes back as "ERR_" followed by the tag.
        Assert.Equal("ERR_NOPE", localization.Get("NOPE"));

        title.GetComponent<LocalizedText>().SetTag("OUTRO_TITLE", 1);
        Assert.Equal("Thanks for playing!", title.text);
        // Choosing the current language again still succeeds but raises the change event only once
        // in all.
        Assert.True(localization.SetLocalization("russian"));
        Assert.True(localization.SetLocalization("russian"));
        Assert.Equal(1, changes);
        Assert.Equal("Спасибо за игру!", title.text);

        // An unknown language is refused unless forced by the second argument; the forced one then
        // shows the English text.
        Assert.False(localization.SetLocalization("german"));
        Assert.True(localization.SetLocalization("german", true));
        Assert.Equal("Thanks for playing!", title.text);
        Assert.Equal(2, changes);

        // The UI culture set before the reopen makes the intro start in Russian.
        CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
        EngineLoop.Reset();
        Open(0);
        Assert.Equal("Добро пожаловать в таверну!", Find<Text>("Title").text);
    }

    [Fact]
    public void FontsFollowTheLanguage()
    {
        // The fonts manager knows a bitmap font for Russian only.
        Make<FontsManager>("{'Fonts':[{'Language':'russian','BitmapFont':{'Font':'Fonts/Cyr','Material':'Materials/Cyr'}}]}");
        Text text = Make<FontLoader>("{}").GetComponent<Text>();
        // One frame lets the loader wake and register with the fonts manager.
        Host.Frames(1);
        Localization.Instance.SetLocalization("russian");
        Assert.Same(Resources.Load<Font>("Fonts/Cyr"), text.font);
        Assert.Same(Resources.Load<Material>("Materials/Cyr"), text.material);
        // English has no font entry: an error is logged and the text keeps the Cyrillic font.
        Localization.Instance.SetLocalization("english");
        Assert.Contains("Can't find font for english", Logs);
        Assert.Same(Resources.Load<Font>("Fonts/Cyr"), text.font);
        // A text that is gone no longer hears of font changes.
        UnityEngine.Object.Destroy(text.gameObject);
        Host.Frames(1);
        // Destroy takes effect at the end of the frame; after it no handler is left on
        // OnFontChanged.
        Assert.Null(FontsManager.Instance.OnFontChanged);
    }

    [Fact]
    public void PrefsKeepEncryptedValues()
    {
        string disk = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        // Each value is stored encrypted under its key; decrypted, it reads key then value, as
        // "coins" and "42" give "coins42". The prefs file is untouched until SaveToDisk.
        new PrefsVariable<int>("coins", 0).Value = 42;
        new PrefsVariable<float>("volume", 1).Value = 0.1f;
        new PrefsVariable<string>("name", "").Value = "Ян";
        Assert.Equal("coins42", CipherQueen.Decrypt(PlayerPrefs.GetString("coins")));
        Assert.NotEqual("coins42", PlayerPrefs.GetString("coins"));
        Assert.DoesNotContain("coins", File.ReadAllText(disk));
        PrefsVariable<int>.SaveToDisk();
        Assert.Contains("coins", File.ReadAllText(disk));

        // New variables with the same key read the stored values and ignore their defaults; after
        // DeletePrefs the default 7 comes back.
        Assert.Equal(42, new PrefsVariable<int>("coins", 0).Value);
        Assert.Equal(0.1f, new PrefsVariable<float>("volume", 1).Value);
        Assert.Equal("Ян", new PrefsVariable<string>("name", "").Value);
        new PrefsVariable<int>("coins", 0).DeletePrefs();
        Assert.Equal(7, new PrefsVariable<int>("coins", 7).Value);
    }

    [Fact]
    public void AnalyticsStartsListedSystemsWithTheGroupsKey()
    {
        // Group 1 is stored before the A/B test and analytics components wake.
        new PrefsVariable<int>("AB_GROUP", -1).Value = 1;
        Make<ABTesting>("{}");
        // Four analytics entries: two keys, so the group picks key 1; one key, so the first is
        // used; no keys, so that system stops; an unsupported type. Entries without a Type log as
        // Unity.
        AnalyticsManager analytics = Make<AnalyticsManager>("{'UseABTesting':true,'Parameters':{'UsedAnalytics':[{'Keys':[{},{}]},"
            + "{'Keys':[{}]},{'Keys':[]},{'Type':'Flurry','Keys':[{}]}]}}");
        Assert.Contains("Using A/B analytics, key: 1", Logs);
        Assert.Contains("Can't get 1 key for Unity, choosing first key", Logs);
        Assert.Contains("No keys found for Unity, abourting", Logs);
        Assert.Contains("Unsupported analytics type: Flurry", Logs);

        string sent = Printed(() =>
        {
            analytics.SendEvent("Won", new Dictionary<string, object> { { "Map", "Tavern" } });
            analytics.SendPurchase("gold", 1.5f);
        });
        // Two systems started, so each event is printed twice; splitting by the line gives one
        // more part than there are matches.
        Assert.Equal(2, sent.Split("Analytics CustomEvent Won Map:Tavern").Length - 1);
        Assert.Equal(2, sent.Split("Analytics Transaction gold 1.5 USD").Length - 1);
        // A second Init is refused with a log line.
        analytics.Init();
        Assert.Contains("Analytics manager were already initialized!", Logs);
    }

    [Fact]
    public void IntroLinkButtonsOpenTheirUrlAndSendIt()
    {
        Open(0);
        // Output is split into lines; each LinkPressed line follows the OpenURL line of the button
        // that sent it.
        List<string> printed = new List<string>(Printed(() => Run("press Kanobu", "press VK")).Split(Environment.NewLine));
        // Each button opens a link of its own, then sends which one was pressed.
        string kanobu = printed[printed.IndexOf("Analytics CustomEvent LinkPressed Link:Kanobu") - 1];
        string vk = printed[printed.IndexOf("Analytics CustomEvent LinkPressed Link:VK") - 1];
        Assert.Matches(@"^OpenURL \S+$", kanobu);
        Assert.Matches(@"^OpenURL \S+$", vk);
        Assert.NotEqual(kanobu, vk);
        // Each of the two presses plays the click sound once.
        Assert.Equal(2, Logs.FindAll(line => line == "SoundKit: play one-shot ButtonClick volume 1").Count);
    }

    /// <summary>
    /// Overrides nothing; the test expects purchases through it to be refused.
    /// </summary>
    private class UnsupportedBilling : BaseBilling
    {
    }

    [Fact]
    public void StubBillingQueriesAndPurchasesAndRefusesWithoutIt()
    {
        // Gold has a default price of 4.5, gems of 1.
        string products = "'PublicKey':{},'ProductDatas':[{'DefaultPrice':4.5,'ID':'gold'},{'DefaultPrice':1,'ID':'gems'}]}";
        BillingManager billing = Make<BillingManager>("{" + products);
        // The stub's prices differ from the defaults: gold reads "1$" and gems "2$", while the
        // default 4.5 formats as "$4.50". An unknown id gives 0 and "???".
        Assert.Equal("1$", billing.GetProduct("gold").Price);
        string bought = null;
        billing.OnPurchaseSucceeded += (product, id, receipt, signature) => bought = id + " " + product.Price;
        Assert.True(billing.Purchase("gems"));
        Assert.Equal("gems 2$", bought);
        Assert.Equal(4.5f, billing.GetDefaultPrice("gold"));
        Assert.Equal("$4.50", billing.GetDefaultPriceString("gold"));
        Assert.Equal(0, billing.GetDefaultPrice("ruby"));
        Assert.Equal("???", billing.GetDefaultPriceString("ruby"));

        // With manual init the shop isn't started, so purchases fail; after swapping in the
        // unsupported billing they fail with a different log line.
        billing = Make<BillingManager>("{'InitTime':'Manual'," + products);
        billing.OnPurchaseSucceeded += (product, id, receipt, signature) => Assert.Fail("paid");
        Assert.False(billing.Purchase("gold"));
        Assert.Contains("Shop is not initialized!", Logs);
        Scenes.Set(billing, "Billing", new UnsupportedBilling());
        Assert.False(billing.Purchase("gold"));
        Assert.Contains("Billing is unavailible", Logs);
    }

    [Fact]
    public void AdsRelayVideoEventsAndNotificationsScheduleRefuseAndCancel()
    {
        // Made on first use, as a caller with no scene object gets them.
        AdsManager ads = AdsManager.Instance;
        List<string> events = new List<string>();
        ads.OnVideoStarted += () => events.Add("started");
        ads.OnVideoFinished += () => events.Add("finished");
        ads.OnVideoClosed += () => events.Add("closed");
        // Instance already initialized the manager, so this call only logs.
        ads.Init();
        Assert.Contains("Ads already initialized", Logs);
        // One video raises started, finished and closed, in that order, before PlayVideo returns.
        ads.PlayVideo();
        Assert.Equal(new[] { "started", "finished", "closed" }, events);

        NotificationsManager notifications = NotificationsManager.Instance;
        notifications.Add("Energy", "Full", TimeSpan.FromHours(1));
        Assert.Contains("Notification 'Energy' scheduled after: 01:00:00", Logs);
        // A time in the past and a negative repeat interval each return -1 and log nothing.
        Assert.Equal(-1, notifications.Add("Late", "", DateTime.Now.AddHours(-1)));
        Assert.Equal(-1, notifications.AddRepeating("Daily", "", TimeSpan.Zero, TimeSpan.FromDays(-1)));
        Assert.DoesNotContain(Logs, line => line.Contains("'Late'") || line.Contains("'Daily'"));
        notifications.CancelNotification(3);
        Assert.Contains("Notification with id: 3 removed", Logs);
    }

    [Fact]
    public void PlayModeSwitchesObjectsAndFallsBackToProduction()
    {
        // Sandbox mode is set on the params asset before any switching object wakes.
        Resources.Load<PlayModeParams>(PlayModeParams.Path).Mode = PlayMode.Sandbox;
        GameObject sandbox = new GameObject("O"), production = new GameObject("O"), linux = new GameObject("O"), android = new GameObject("O");
        sandbox.SetActive(false);
        EnvironmentObjectsDisabler environment = Make<EnvironmentObjectsDisabler>("{'Mode':'Disable'}", e =>
        {
            Scenes.Set(e, "SandboxActive", new[] { sandbox });
            Scenes.Set(e, "ProductionActive", new[] { production });
        });
        // In Disable mode, sandbox objects are switched on and production objects off.
        Assert.True(sandbox.activeSelf && !production.activeSelf);
        Scenes.Set(environment, "Mode", DisableMode.Destroy);
        environment.SetEnvironment(PlayMode.Production);
        // Destroy mode removes the sandbox object at the end of this frame.
        Host.Frames(1);
        Assert.True(sandbox == null && !production.activeSelf);

        Make<PlatformObjectDisabler>("{'DisableOnPlatforms':['LinuxPlayer'],'Mode':'DestroyImmediate'}", d => Scenes.Set(d, "Objects", new List<GameObject> { linux }));
        Make<PlatformObjectDisabler>("{'DisableOnPlatforms':['Android'],'Mode':'Disable'}", d => Scenes.Set(d, "Objects", new List<GameObject> { android }));
        // The Linux disabler destroys its object at once; the Android one leaves its object
        // active.
        Assert.True(linux == null && android.activeSelf);

        // With the manager and params unloaded and the working directory empty, a new manager
        // falls back to Production; the finally block restores the directory.
        UnityEngine.Object.DestroyImmediate(Singleton<PlayModeManager>.Instance.gameObject);
        Resources.UnloadAsset(Resources.Load<PlayModeParams>(PlayModeParams.Path));
        string directory = Environment.CurrentDirectory;
        Environment.CurrentDirectory = Directory.CreateTempSubdirectory().FullName;
        try
        {
            Assert.Equal(PlayMode.Production, Singleton<PlayModeManager>.Instance.Mode);
        }
        finally
        {
            Directory.Delete(Environment.CurrentDirectory, true);
            Environment.CurrentDirectory = directory;
        }
    }

    public class Note
    {
        public string Text;
    }

    [Fact]
    public void XmlSavesAndLoadsUnderResources()
    {
        string file = FileManager.AppendExtension("services_note", ".xml");
        // An extension already present is not added again.
        Assert.Equal(file, FileManager.AppendExtension(file, ".xml"));
        XmlManager.SaveToResources(file, new Note { Text = "Привет" });
        Assert.Equal("Привет", XmlManager.LoadFromResources<Note>(file).Text);
        // SaveToResources writes under a Resources folder relative to the working directory, so
        // the same file loads by that path; it is deleted afterwards.
        Assert.Equal("Привет", XmlManager.LoadFromFile<Note>(Path.Combine("Resources", file)).Text);
        File.Delete(Path.Combine("Resources", file));
        Assert.Equal("Да", XmlManager.LoadFromString<Note>(XmlManager.SaveToString(new Note { Text = "Да" })).Text);
        // Malformed XML gives null and a log line.
        Assert.Null(XmlManager.LoadFromString<Note>("<Note><Text>"));
        Assert.Contains(Logs, line => line.StartsWith("Conuldn't deserialize string: '<Note><Text>'"));
    }

    [Fact]
    public void HintButtonOpensTheHintPopupAndCloseOrEscapeClosesIt()
    {
        Open(1);
        // The popup doesn't exist until it is first shown.
        Assert.Null(Find<ScreenMover>("HintPopup"));
        Run("press HintButton");
        GameObject popup = Find<ScreenMover>("HintPopup").gameObject;
        // A second press while the popup is open only logs; CloseHint hides the one popup.
        Run("press HintButton", "press CloseHint");
        Assert.Contains("Popup 'Hint' alrady opened (it is not a prefab), can't open another one", Logs);
        Assert.False(popup.activeSelf);
        Run("press HintButton", "key Escape");
        Assert.False(popup.activeSelf);
        // Escape with no popup open doesn't stop the next press from reopening it.
        Run("key Escape", "press HintButton");
        Assert.True(popup.activeSelf);
    }

    static ScreenMover Mover(string name, ScreenType type, bool prefab = false)
    {
        // The JSON is built by concatenation; the IsPrefab value also closes the object.
        return Make<ScreenMover>("{'ScreenName':'" + name + "','ScreenType':'" + type + "','IsPrefab':" + (prefab ? "true}" : "false}"));
    }

    static int Toasts()
    {
        return Array.FindAll(UnityEngine.Object.FindObjectsOfType<ScreenMover>(), m => m.ScreenName == "Toast").Length;
    }

    [Fact]
    public void ScreensShowTheInitialScreenAndStackPopups()
    {
        // Toast is a prefab popup: its template stays inactive and every ShowPopup adds a visible
        // copy.
        GameScreen toasts = new GameScreen("Toast");
        toasts.AddScreen(Mover("Toast", ScreenType.Popup, true));
        toasts.Screens[0].gameObject.SetActive(false);
        Make<ScreensManager>("{'InitialScreen':'Menu'}", s => Scenes.Set(s, "Popups", new List<GameScreen> { toasts }));
        ScreenMover menu = Mover("Menu", ScreenType.Screen), shop = Mover("Shop", ScreenType.Screen), hint = Mover("Hint", ScreenType.Popup);
        Host.Frames(1);
        // After a frame only the initial screen is shown.
        Assert.True(menu.gameObject.activeSelf && !shop.gameObject.activeSelf && !hint.gameObject.activeSelf && Toasts() == 0);

        ScreensManager.ShowScreen("Shop");
        ScreensManager.ShowPopup("Toast");
        ScreensManager.ShowPopup("Hint");
        ScreensManager.ShowPopup("Toast");
        // Screens swap, while popups stack: two toast copies and the hint are open over the shop.
        Assert.True(!menu.gameObject.activeSelf && shop.gameObject.activeSelf && hint.gameObject.activeSelf && Toasts() == 2);
        // Escape closes the topmost popup, the second toast copy.
        Run("key Escape");
        Assert.True(hint.gameObject.activeSelf && Toasts() == 1);
        // The next two close the hint and the first toast; the last finds no popup and leaves the
        // shop shown.
        Run("key Escape", "key Escape", "key Escape");
        Assert.True(!hint.gameObject.activeSelf && Toasts() == 0 && shop.gameObject.activeSelf);
    }
}
