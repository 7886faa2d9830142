/*
 * Builds both scenes in code for the engine to load by index: Register gives Engine one builder
 * for each, and each builder creates GameObjects, adds the game's scripts and sets their fields
 * before those scripts run. Fill does most of the wiring: each public or [SerializeField] field
 * still empty gets a child object named after the field, placed under a panel when GroupFields has
 * mapped it there, so Host can reach it by a path of names. Fields set by hand before Fill are
 * kept, so builders set the special fields first, then call GroupFields and Fill, and only then
 * hide panels and add listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The two scenes as the Unity editor would hold them: the objects, their components and the
/// fields wired between them. Art and sounds are blank placeholders; the animation clips carry
/// the events that the scripts rely on.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Index 0 is what Host.Start loads first; it then runs frames until the active scene is named
    /// Game, so that name must stay as written here.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(0, "Loading", BuildLoading);
        Engine.RegisterScene(1, "Game", BuildGame);
    }

    /// <summary>
    /// The loading scene holds only LoadGame, with children that Fill makes for its empty fields,
    /// and a BalanceReader whose debug and sevenIdle flags are set to false here.
    /// </summary>
    static void BuildLoading()
    {
        GameObject loading = new GameObject("LoadGame");
        LoadGame loadGame = loading.AddComponent<LoadGame>();
        Fill(loadGame);
        BalanceReader reader = new GameObject("BalanceReader").AddComponent<BalanceReader>();
        reader.debug = false;
        reader.sevenIdle = false;
    }

    /// <summary>
    /// Order matters: GameUI comes first because later steps wire its fields, the tagged ListPanel
    /// exists before PersistData, and Cargo is built before Planets, which reuses its bots.
    /// </summary>
    static void BuildGame()
    {
        GameHandler handler = new GameObject("GameHandler").AddComponent<GameHandler>();
        handler.rewardedVersion = true;
        handler.interstitialVersion = true;

        GameUI ui = BuildGameUI();

        new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
        new GameObject("FacebookManager").AddComponent<FacebookManager>();
        AudioHandler audio = new GameObject("AudioHandler").AddComponent<AudioHandler>();
        Fill(audio);
        Label(audio.textMusicBtn.gameObject, "Label.Music");
        Label(audio.textSoundsBtn.gameObject, "Label.Sounds");
        new GameObject("EventSystem").AddComponent<EventSystem>();

        GameObject listPanel = new GameObject("ListPanel");
        listPanel.tag = "ListPanel";
        // OnloadDataComplete is a static event, so each build of this scene would add the handler
        // again; removing it first keeps exactly one subscription however often the scene is
        // built.
        PersistData.OnloadDataComplete -= PlaceFactoryRows;
        PersistData.OnloadDataComplete += PlaceFactoryRows;

        PersistData persist = new GameObject("PersistData").AddComponent<PersistData>();
        persist.debug = false;
        // GameFileName is a private instance field, so reflection writes the save file's name into
        // it.
        typeof(PersistData).GetField("GameFileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(persist, "gameData.dat");
        persist.BusinessPrefab = BuildBusinessPrefab();
        persist.BusinessPanel = listPanel;
        // Fill comes after BusinessPrefab and BusinessPanel are set, so it keeps them and only
        // makes children for fields still empty; ManagerPrefab, made by Fill when it was empty, is
        // then hidden.
        Fill(persist);
        persist.ManagerPrefab.SetActive(false);

        Cargo cargo = BuildCargo();
        Planets planets = BuildPlanets(cargo);
        // Fill only makes the objects; the listeners an editor would wire are added by hand here.
        ui.collectMineralsBtn.onClick.AddListener(planets.CollectMinerals);
        ui.planetManagerBtn.onClick.AddListener(planets.UnlockManager);
        // The ship is the rally button: the object that Fill made for the field goes.
        UnityEngine.Object.Destroy(ui.cargoRallyBtn.gameObject);
        // Pointing the field at the ship's own Button sends the listener on the next line, and any
        // later use of cargoRallyBtn, to the ship, which Host taps as Cargo/cargoShip.
        ui.cargoRallyBtn = cargo.cargoShip.GetComponent<Button>();
        ui.cargoRallyBtn.onClick.AddListener(cargo.CargoCollectBots);
        ui.unlockCargoManager.onClick.AddListener(cargo.UnlockCargoManager);
        // The next-planet button is a child of planetEmpty, which BuildGameUI hides, so a tap on
        // it reports "not shown" until that panel is open.
        Child<Button>(ui.planetEmpty, "nextPlanetBtn").onClick.AddListener(planets.GoToNewPlanet);
        ui.cargoUpgradeBtn.onClick.AddListener(cargo.UpgradeCargoShip);
        ui.botsUpgradeBtn.onClick.AddListener(planets.BuyBotsUpgrade);
        // x1CargoBtn.. and x1Btn.. only show the step chosen; each panel has a button for each step.
        for (int step = 1; step <= 4; step++)
        {
            // A for loop has one variable for all its passes, so without this copy every lambda
            // would read step after the loop ended, 5, instead of 1 to 4.
            int chosen = step;
            // Each pass adds one more child named stepBtn, so the N-th one chooses step N; Host
            // reaches it as GameUI/cargoShopPanel/stepBtn#N, and stepBtn#3 calls CargoXWhat(3).
            Child<Button>(ui.cargoShopPanel, "stepBtn").onClick.AddListener(() => cargo.CargoXWhat(chosen));
            Child<Button>(ui.botsUpgradePanel, "stepBtn").onClick.AddListener(() => planets.BotsXWhat(chosen));
        }

        Boosters boosters = new GameObject("Boosters").AddComponent<Boosters>();
        Fill(boosters);
        // getPrestigeBtn got its Button in BuildGameUI, so GetComponent finds one here.
        ui.getPrestigeBtn.GetComponent<Button>().onClick.AddListener(boosters.GetPrestigeClick);
        ui.skipOnePlanetBtn.onClick.AddListener(boosters.AutoSkipOnePlanet);
        // These three booster buttons get an AddFunctionToButton component rather than a listener
        // from this code.
        foreach (Button button in new[] { boosters.doubleMineralsBtn, boosters.doubleFabricsBotsBtn, boosters.doubleCargoSpeedBtn })
        {
            button.gameObject.AddComponent<AddFunctionToButton>();
        }

        AdManager ads = new GameObject("AdManager").AddComponent<AdManager>();
        Fill(ads);
        Clips(ads.adLoaderAnim, "Loaded");
        Child<Button>(ui.welcomeBackPanel, "collectBtn").onClick.AddListener(ui.CollectIdleMoney);
        // Both welcome-back buttons are children of welcomeBackPanel, which starts hidden, so they
        // answer taps only while it is open.
        Child<Button>(ui.welcomeBackPanel, "adBtn").onClick.AddListener(() => ads.PlayRewardedAd("doubleIdleGold"));
        // rewardCargoBtn is a GameObject field that Fill gave an Image, so the Button added here
        // has a picture and a listener that asks AdManager for a rewarded ad.
        ui.rewardCargoBtn.AddComponent<Button>().onClick.AddListener(() => ads.PlayRewardedAd("cargoUpgrade"));

        DailyGift gift = new GameObject("DailyGift").AddComponent<DailyGift>();
        // The fourteen slots are made before Fill, so it leaves rewards as is; each is an Image
        // with gift and checkMark children, reached as DailyGift/reward, reward#2 up to reward#14.
        gift.rewards = Enumerable.Range(1, 14).Select(i =>
        {
            Image slot = Child<Image>(gift.gameObject, "reward");
            Child<Image>(slot.gameObject, "gift");
            Child<Image>(slot.gameObject, "checkMark");
            return slot;
        }).ToArray();
        gift.takenColor = Color.gray;
        gift.standartColor = Color.white;
        Fill(gift);

        new GameObject("Purchaser").AddComponent<Purchaser>();

        GameObject tutorial = new GameObject("Tutorial");
        tutorial.tag = "tutorial";
        tutorial.AddComponent<Tutorial>();
    }

    /// <summary>
    /// The main screen and its dialogs. Each panel's own texts and buttons are its children, so a
    /// closed panel hides them; the dialogs, notices and manager pictures start hidden.
    /// </summary>
    static GameUI BuildGameUI()
    {
        GameUI ui = new GameObject("GameUI").AddComponent<GameUI>();
        // Panel makes boostersPanel now so the five time texts go under it; when Fill later places
        // the grouped fields, Panel finds the field already set and reuses this object.
        ui.textsOfTimes = Children<Text>(Panel(ui, "boostersPanel"), "timeText", 5);
        ui.tutorialHand = Children<Image>(ui.gameObject, "tutorialHand", 2).Select(i => i.gameObject).ToArray();
        // Ten shopItem buttons, each with an Image from Child, kept as their GameObjects.
        ui.turnOffline = Children<Button>(ui.gameObject, "shopItem", 10).Select(b => b.gameObject).ToArray();
        // Six offers, each with an offerPanel holding a Buy button and a checkMark; hiding the
        // offer hides those children too.
        ui.specialOffers = Enumerable.Range(1, 6).Select(i =>
        {
            GameObject offer = Child<Image>(ui.gameObject, "specialOffer").gameObject;
            GameObject offerPanel = Child<Image>(offer, "offerPanel").gameObject;
            Child<Button>(offerPanel, "Buy");
            Child<Image>(offerPanel, "checkMark");
            offer.SetActive(false);
            return offer;
        }).ToArray();
        // Each call maps a run of GameUI fields, in declaration order and including both ends, to
        // the panel named first.
        GroupFields(ui, "botsUpgradePanel", "botsloadCapTxt", "xMaxBtn");
        GroupFields(ui, "cargoShopPanel", "loadCapTxt", "xMaxCargoBtn");
        GroupFields(ui, "factoryUpgradePanel", "totalProductionTxt", "xMaxFactoryBtn");
        GroupFields(ui, "welcomeBackPanel", "idleTimeText", "idleMoneyText");
        // First and last are the same field, so only adNotLoadedText goes under this panel.
        GroupFields(ui, "adNotLoadedPanel", "adNotLoadedText", "adNotLoadedText");
        GroupFields(ui, "boostersPanel", "getx2GoldAdBtn", "howMuchTakenSkipPlanetTxt");
        // Fill must follow every GroupFields call, since it reads that map to choose each field's
        // parent.
        Fill(ui);
        // getPrestigeBtn and rewardFactoryBtn are GameObject fields, so Fill gave them an Image
        // but no Button; the Button goes on here.
        ui.getPrestigeBtn.AddComponent<Button>();
        ui.rewardFactoryBtn.AddComponent<Button>();
        Label(ui.welcomeBackPanel, "Label.WelcomeBack");
        Label(ui.notEnoughGoldPanel, "Label.NotEnoughGold");
        Label(ui.boosterAddedPanel, "Label.BoosterAdded");
        Label(ui.planetEmpty, "Label.NextPlanet");
        Label(ui.dailyBonusPanel, "Label.DailyBonus");
        Label(ui.rateGamePanel, "Label.RateGame");
        Label(ui.boostersPanel, "Label.Boosters");
        Label(ui.getPrestigeBtn, "Label.Prestige");
        // Each name is read as a public GameUI field by reflection, so these strings must match
        // the field names exactly; hiding a panel hides all its children, so Host's show leaves
        // them out.
        foreach (string closed in new[] { "botsUpgradePanel", "cargoShopPanel", "factoryUpgradePanel", "dailyBonusPanel", "rateGamePanel", "boostersPanel", "welcomeBackPanel", "notEnoughGoldPanel", "boosterAddedPanel", "adNotLoadedPanel", "planetEmpty" })
        {
            ((GameObject)typeof(GameUI).GetField(closed).GetValue(ui)).SetActive(false);
        }
        ui.planetManagerImage.gameObject.SetActive(false);
        ui.cargoManagerImage.gameObject.SetActive(false);
        return ui;
    }

    /// <summary>
    /// The cargo ship parks at stop2 facing down, under stop1 and the portal; the factory rows are
    /// below. Its five digging bots, which the deliveries turn on, are the planet's too.
    /// </summary>
    static Cargo BuildCargo()
    {
        Cargo cargo = new GameObject("Cargo").AddComponent<Cargo>();
        GameObject ship = new GameObject("cargoShip");
        ship.transform.SetParent(cargo.transform, false);
        ship.AddComponent<Image>();
        ship.AddComponent<Button>();
        Clips(ship.AddComponent<Animator>(), "fly", "shrink");
        cargo.cargoShip = (RectTransform)ship.transform;
        // The ship's text, picture and boxes are set before Fill, so they stay on the ship instead
        // of becoming separate children of Cargo.
        cargo.cargoText = Child<Text>(ship, "cargoText");
        cargo.cargoImage = ship.GetComponent<Image>();
        cargo.cargoBoxes = Children<Image>(ship, "cargoBox", 4).Select(i => i.gameObject).ToArray();
        Fill(cargo);
        // portal, stop1 and stop2 exist only once Fill has run, so their positions are set after
        // it; the stops are 100 units apart, 600, 500 and 400.
        cargo.portal.anchoredPosition = new Vector2(0, 600);
        cargo.stop1.anchoredPosition = new Vector2(0, 500);
        cargo.stop2.anchoredPosition = new Vector2(0, 400);
        cargo.cargoShip.anchoredPosition = new Vector2(0, 400);
        // A z rotation of 180 degrees turns the ship upside down, which is how it faces down.
        cargo.cargoShip.eulerAngles = new Vector3(0, 0, 180);
        Clips(cargo.planetCargoShip, "GoToBase", "LeaveBase");
        Clips(cargo.portalAnimator, "shine");
        // Four boxes under planetCargoShip, made here and all hidden at the start.
        cargo.cargoPlanetBoxes = Children<Image>(cargo.planetCargoShip.gameObject, "planetBox", 4).Select(i =>
        {
            i.gameObject.SetActive(false);
            return i.gameObject;
        }).ToArray();
        foreach (GameObject box in cargo.cargoBoxes)
        {
            box.SetActive(false);
        }
        // Five bots under Cargo, each hidden until something turns it on; Planets later takes
        // their Animators in this same order.
        cargo.bots = Children<Image>(cargo.gameObject, "bot", 5).Select(i =>
        {
            i.gameObject.AddComponent<BotBehaviour>();
            Animator animator = i.gameObject.AddComponent<Animator>();
            // One dig: the bot reaches the minerals halfway, and brings its load back at the end.
            AnimationEvent[] dig = { new AnimationEvent(3.7f, "SwitchToDigPicture"), new AnimationEvent(7.4f, "DigAnimation") };
            // Both clips share the same length and events and differ only in name and in the
            // parameter that plays them, Dig or DigOnce.
            animator.AddClip("dig", "Dig", 7.4f, dig);
            animator.AddClip("digOnce", "DigOnce", 7.4f, dig);
            i.gameObject.SetActive(false);
            return i.gameObject;
        }).ToArray();
        return cargo;
    }

    static Planets BuildPlanets(Cargo cargo)
    {
        Planets planets = new GameObject("Planets").AddComponent<Planets>();
        planets.cargoObj = cargo;
        // planets.bots holds the Animators of the very bot objects Cargo owns, index for index.
        planets.bots = cargo.bots.Select(b => b.GetComponent<Animator>()).ToArray();
        planets.playGoldAnimTxt = Child<Text>(planets.gameObject, "playGoldAnimTxt");
        Clips(planets.playGoldAnimTxt.gameObject.AddComponent<Animator>(), "showGold");
        GameObject planet = Child<Image>(planets.gameObject, "planet").gameObject;
        planet.AddComponent<PlanetSwitcher>();
        planets.planetAnim = planet.AddComponent<Animator>();
        // The new planet comes in; halfway through, the pictures switch.
        planets.planetAnim.AddClip("nextPlanet", "nextPlanet", 2f, new AnimationEvent(1f, "SwitchAnimation"));
        // The planet's pictures, clouds, glows, shadows and cloud animators each come as a pair of
        // children under planet.
        planets.planetsImages = Children<Image>(planet, "planetImage", 2);
        planets.clouds = Children<Image>(planet, "clouds", 2);
        foreach (Image cloud in planets.clouds)
        {
            cloud.gameObject.AddComponent<RotatePlanetClouds>();
        }
        planets.planetGlow = Children<Image>(planet, "planetGlow", 2);
        planets.cloudsShadow = Children<Image>(planet, "cloudsShadow", 2).Select(i => i.gameObject).ToArray();
        planets.planetCloudsAnim = Children<Animator>(planet, "planetCloudsAnim", 2);
        foreach (Animator anim in planets.planetCloudsAnim)
        {
            Clips(anim, "idle");
        }
        planets.minerals = Children<Image>(planet, "mineral", 4);
        // Fill runs last, so it only makes children for the Planets fields still empty after those
        // set above.
        Fill(planets);
        return planets;
    }

    /// <summary>
    /// One factory row, never run itself: PersistData makes a copy for each factory.
    /// </summary>
    static GameObject BuildBusinessPrefab()
    {
        GameObject prefab = new GameObject("BusinessPrefab");
        // The object is handed to Engine as a prefab before any component goes on it.
        Engine.MakePrefab(prefab);
        BusinessHandler handler = prefab.AddComponent<BusinessHandler>();
        BusinessUI ui = prefab.AddComponent<BusinessUI>();
        ui.Business = handler;
        handler.fabricEventHandler = prefab.AddComponent<FabricEvents>();
        handler.myAnimator = prefab.AddComponent<Animator>();
        // Each clip makes one batch of bots, 5 s long at speed 1 (BusinessHandler sets the speed
        // to 5 / TimerInSeconds), and hands them over at its end.
        string[] clips = { "shop1_1B", "shop1_2B", "shop1_3B", "shop1_4B", "shop_5B" };
        // clips[i] is played by bools[i], so the two arrays must keep the same length and order;
        // shop_5B is played by animationStart5B.
        string[] bools = { "animationStart", "animationStart2B", "animationStart3B", "animationStart4B", "animationStart5B" };
        for (int i = 0; i < clips.Length; i++)
        {
            // The event sits at the clip's end; with TimerInSeconds 10 the speed is 5 / 10 = 0.5,
            // so the event fires after 10 s.
            handler.myAnimator.AddClip(clips[i], bools[i], 5f, new AnimationEvent(5f, "FabricAnimation"));
        }
        Clips(handler.myAnimator, "assemble", "conveyorMove");

        GameObject purchase = Child<Image>(prefab, "PurchasePanel").gameObject;
        // The buy button sits two levels down, PurchasePanel/Image/BuyBusinessButton, and holds
        // the cost and name texts.
        GameObject buyButton = Child<Button>(Child<Image>(purchase, "Image").gameObject, "BuyBusinessButton").gameObject;
        ui.BuyBusinessButton = buyButton.GetComponent<Button>();
        ui.LockedStorePrice = Child<Text>(buyButton, "StoreCostText");
        ui.LockedStoreName = Child<Text>(buyButton, "StoreNameText");
        ui.PurchasePanel = purchase;
        ui.PurchasedPanel = Child<Image>(prefab, "PurchasedPanel").gameObject;
        // This name text exists only in the hierarchy; no BusinessUI field keeps it.
        Child<Text>(ui.PurchasedPanel, "StoreNameText");
        ui.StoreCountText = Child<Text>(ui.PurchasedPanel, "StoreCountText");
        ui.StoreBotsProduced = Child<Text>(ui.PurchasedPanel, "StoreBotsProduced");
        ui.UnlockManager = Child<Button>(ui.PurchasedPanel, "UnlockManager");
        ui.HireManagerTxt = Child<Text>(ui.UnlockManager.gameObject, "HireManagerTxt");
        ui.hiredManager = Child<Image>(ui.PurchasedPanel, "hiredManager");
        ui.upgradeArrow = Child<Image>(ui.PurchasedPanel, "upgradeArrow");
        // Fill runs after the hand-set fields, so it only adds children for those BusinessUI
        // fields still empty.
        Fill(ui);
        // A new row starts on its purchase panel; the purchased panel and the manager picture
        // start hidden.
        ui.PurchasedPanel.SetActive(false);
        ui.hiredManager.gameObject.SetActive(false);
        return prefab;
    }

    /// <summary>
    /// A layout group would place the rows; here they go one every 100 units below the ship.
    /// </summary>
    static void PlaceFactoryRows()
    {
        // The panel is found by the ListPanel tag that BuildGame sets; rows are placed in the
        // order GetComponentsInChildren returns them.
        BusinessHandler[] rows = GameObject.FindGameObjectWithTag("ListPanel").GetComponentsInChildren<BusinessHandler>();
        // Row i goes to y = -100 * (i + 1): the first at -100, the third at -300, all at x 0.
        for (int i = 0; i < rows.Length; i++)
        {
            ((RectTransform)rows[i].transform).anchoredPosition = new Vector2(0, -100 * (i + 1));
        }
    }

    /// <summary>
    /// A label whose text the translation table gives.
    /// </summary>
    static void Label(GameObject parent, string key)
    {
        // The label is a child named label, so Host shows it as, for example,
        // GameUI/welcomeBackPanel/label.
        Text text = Child<Text>(parent, "label");
        LocalizeText localized = text.gameObject.AddComponent<LocalizeText>();
        localized.key = key;
        localized.text = text;
    }

    /// <summary>
    /// Clips without events, each played by the parameter of the same name.
    /// </summary>
    static void Clips(Animator animator, params string[] parameters)
    {
        foreach (string parameter in parameters)
        {
            // Every clip here is 1 s long and carries no events; the clip name and its parameter
            // are the same string.
            animator.AddClip(parameter, parameter, 1f);
        }
    }

    /// <summary>
    /// Static, so one map serves every build; GroupFields must run for a component before Fill
    /// reads its entry.
    /// </summary>
    static readonly Dictionary<Component, Dictionary<string, string>> groups = new Dictionary<Component, Dictionary<string, string>>();

    /// <summary>
    /// The fields declared from first to last go under the panel named by the field panel.
    /// </summary>
    static void GroupFields(Component component, string panel, string first, string last)
    {
        // Ordering by metadata token gives the fields in the order they are declared, which the
        // first-to-last range relies on.
        List<string> names = component.GetType().GetFields().OrderBy(f => f.MetadataToken).Select(f => f.Name).ToList();
        if (!groups.ContainsKey(component))
        {
            groups[component] = new Dictionary<string, string>();
        }
        // The range includes both ends; a later call for the same field overwrites its panel.
        for (int i = names.IndexOf(first); i <= names.IndexOf(last); i++)
        {
            groups[component][names[i]] = panel;
        }
    }

    static GameObject Panel(Component component, string field)
    {
        // The panel field is created on first use as an Image child named after it; once set, the
        // same object is returned on every later call.
        FieldInfo info = component.GetType().GetField(field);
        if (info.GetValue(component) == null)
        {
            info.SetValue(component, Child<Image>(component.gameObject, field).gameObject);
        }
        return (GameObject)info.GetValue(component);
    }

    /// <summary>
    /// Every empty field of a UI type gets a child object named after it, with what that type
    /// needs (a Button has its Image); sprites and sounds get blank placeholders.
    /// </summary>
    static void Fill(Component component)
    {
        Dictionary<string, string> grouped;
        // grouped stays null for a component GroupFields never saw, and then every child goes
        // straight under the component's own object.
        groups.TryGetValue(component, out grouped);
        // Fields are visited in declaration order, so the children appear in that order too.
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).OrderBy(f => f.MetadataToken))
        {
            // Private fields count only when marked [SerializeField], as in the Unity editor.
            if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
            {
                continue;
            }
            object value = field.GetValue(component);
            // A field already set is kept; a destroyed Unity object compares equal to null, so it
            // counts as empty and is replaced.
            if (value != null && !(value is UnityEngine.Object o && o == null))
            {
                continue;
            }
            GameObject parent = grouped != null && grouped.TryGetValue(field.Name, out string panel) ? Panel(component, panel) : component.gameObject;
            Type type = field.FieldType;
            if (type == typeof(Sprite) || type == typeof(AudioClip))
            {
                // A sprite or sound gets a new blank instance named after the field.
                var placeholder = (UnityEngine.Object)Activator.CreateInstance(type);
                placeholder.name = field.Name;
                field.SetValue(component, placeholder);
            }
            else if (type == typeof(Sprite[]))
            {
                // A Sprite array gets five sprites named after the field, with [0] to [4]
                // appended.
                field.SetValue(component, Enumerable.Range(0, 5).Select(i => new Sprite { name = field.Name + "[" + i + "]" }).ToArray());
            }
            else if (type == typeof(GameObject))
            {
                // GameObject and Transform fields both get an Image child; a transform field takes
                // that child's transform.
                field.SetValue(component, Child<Image>(parent, field.Name).gameObject);
            }
            else if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                field.SetValue(component, Child<Image>(parent, field.Name).transform);
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject child = new GameObject(field.Name);
                child.transform.SetParent(parent.transform, false);
                if (type == typeof(Button))
                {
                    child.AddComponent<Image>();
                }
                field.SetValue(component, child.AddComponent(type));
            }
        }
    }

    /// <summary>
    /// Always makes a new object, even when a sibling has the same name; Host tells such siblings
    /// apart as name, name#2 and so on.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        if (typeof(T) == typeof(Button))
        {
            child.AddComponent<Image>();
        }
        return child.AddComponent<T>();
    }

    /// <summary>
    /// Makes count siblings with one name, in order, so the N-th is reached as name#N.
    /// </summary>
    static T[] Children<T>(GameObject parent, string name, int count) where T : Component
    {
        return Enumerable.Range(0, count).Select(i => Child<T>(parent, name)).ToArray();
    }
}
