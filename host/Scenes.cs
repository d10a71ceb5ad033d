// The three scenes as their scene files would hold them: the game's components on named objects, their
// serialized references, and the scene facts the code relies on (script order, positions, timings).
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Each builder below runs when its scene is registered or loaded. Each one creates its components
/// first, then sets the references a scene file would hold, and calls Fill last. Fill skips fields
/// that are already non-null, so references set by hand are kept.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The three builders are registered by name in the order splash, loading, gameplay. The
    /// execution-order values only matter relative to each other: GUI_Handler has the lowest value,
    /// then PlayerManager, Elevator and FloorManager.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("00_Splash", Splash);
        Engine.RegisterScene("01_Loading", Loading);
        Engine.RegisterScene("02_Gameplay", Gameplay);
        Engine.SetExecutionOrder(typeof(GUI_Handler), -30);
        Engine.SetExecutionOrder(typeof(PlayerManager), -20);
        Engine.SetExecutionOrder(typeof(Elevator), -10);
        Engine.SetExecutionOrder(typeof(FloorManager), -5);
    }

    /// <summary>
    /// Makes a one-second mono clip: 44100 samples at 44100 Hz, not streamed.
    /// </summary>
    private static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

    /// <summary>Splash, with the objects that live on through every scene.</summary>
    private static void Splash()
    {
        // These eight objects each carry exactly one script. Their serialized fields are never
        // filled here.
        foreach (System.Type t in new[] { typeof(MusicManager), typeof(ManagerLoader), typeof(InternetChecker), typeof(FirebaseNotificationsHandler),
                     typeof(OneSignalInitializer), typeof(PlayGamesScript), typeof(IAPManager), typeof(TimeHandler) })
        {
            new GameObject(t.Name, t);
        }
        // Fill gives the null m_audioSource field a blank AudioSource on a child object named
        // "m_audioSource". The Get on the next line depends on that.
        var splash = Fill(Add<SplashScreenManager>("SplashScreen"));
        AudioSource sound = Get<AudioSource>(splash, "m_audioSource");
        sound.clip = Clip("splashSound");
        sound.Play();
    }

    /// <summary>Loading, with the terms popup: Continue starts non-interactable and the tick hidden.</summary>
    private static void Loading()
    {
        var loading = Add<InitialLoadingManager>("InitialLoading");
        GameObject popup = Make("TOSPopup", loading.transform);
        Set(loading, "TOSPopup", popup);
        // The tick image lives under the popup, so it is shown only while the popup object is
        // active.
        Set(loading, "imgCheckbox", Add<Image>("imgCheckbox", popup.transform));
        Get<Image>(loading, "imgCheckbox").enabled = false;
        // Wire returns the button, so it can be stored in the field and wired in one step.
        Set(loading, "btnContinue", Wire(Btn("Btn_Continue", popup.transform), loading, "GUI_Continue"));
        Get<Button>(loading, "btnContinue").interactable = false;
        // These three buttons are stored in no field. They are still reachable through
        // WiredButtons, for example by calling InitialLoadingManager.GUI_AcceptTOS.
        Wire(Btn("Btn_Checkbox", popup.transform), loading, "GUI_AcceptTOS");
        Wire(Btn("Btn_PrivacyPolicy", popup.transform), loading, "GUI_OpenPrivacyPolicy");
        Wire(Btn("Btn_TermsOfUse", popup.transform), loading, "GUI_OpenTOS");
        Fill(loading);
    }

    private static void Gameplay()
    {
        var gui = Add<GUI_Handler>("GUI");
        var player = Add<PlayerManager>("PlayerManager");
        // Fill makes 21 blank AudioClips for affirmationClips. It makes empty arrays for any array
        // field not named in the list.
        var sfx = Fill(Add<UI_SFX_Manager>("UI_SFX"), ("affirmationClips", 21));
        var elevator = Add<Elevator>("Elevator");
        var basement = Add<BasementMachine>("BasementMachine");
        var floors = Add<FloorManager>("FloorManager");
        var ground = Add<GroundFloor>("GroundFloor");
        var tapArea = Add<GroundFloorTapInput>("GroundFloorTapArea");
        var popup = Add<ManagerPopupHandler>("ManagerPopup");
        var overview = Add<CompanyOverviewHandler>("CompanyOverview");
        var adBoost = Add<AdBoostManager>("AdBoost");
        var inventory = Add<BoosterInventory>("BoosterInventory");
        var shop = Add<BoostShopHandler>("BoostShop");
        // The shop lightning gets six loop skeletons. The inventory lightning gets none, so its
        // lightningAnimations array is empty.
        var shopLightning = Lightning("ShopLightning", 6);
        var inventoryLightning = Lightning("InventoryLightning", 0);
        Fill(Add<TutorialManager>("Tutorial"));
        Fill(Add<MapHandler>("Map"));
        var coin = Fill(Add<RedeemableCoin>("RedeemableCoin"));
        Fill(Add<DiamondsRedeemer>("DiamondsRedeemer"));
        // The object is created inactive.
        Add<CrashlyticsTester>("CrashlyticsTester", null, false);

        // 15 floors, 2 units apart, each with its conveyor: 4 lines (line n has n workers) in 4
        // animation objects, the first active. The belt's production cycle lasts 6 s.
        var floorObjects = new GameObject[15];
        // These per-floor arrays are filled in the loop and later handed to FloorManager and
        // ManagerPopupHandler.
        var conveyors = new ConveyorAnimationsManager[15];
        var controllers = new ManagerAnimationController[15];
        var newControllers = new ManagerAnimationController[15];
        var boxes = new SpineHandler[15];
        var levelImages = new Image[15];
        var levelLabels = new TextMeshProUGUI[15];
        for (int i = 0; i < 15; i++)
        {
            // Only Floor1 starts active.
            var floor = Add<Floor>("Floor" + (i + 1), null, i == 0);
            floorObjects[i] = floor.gameObject;
            // Floors sit at y = 2, 4, ... 30. For example, Floor3 (i = 2) is at y 6.
            floor.transform.position = new Vector3(0, 2 * (i + 1), 0);
            floor.gameObject.AddComponent<BoxCollider2D>();
            // The ID is 1-based, so Floor1 has ID 1.
            Set(floor, "ID", i + 1);
            Set(floor, "elevatorWaitingSpot", Make("ElevatorSpot", floor.transform).transform);
            // The floors have no parent, so floor 1's waiting spot ends up at (-3, 2, 0). That is
            // directly above the elevator's start at (-3, 0, 0).
            Get<Transform>(floor, "elevatorWaitingSpot").localPosition = new Vector3(-3, 0, 0);
            Set(floor, "roofPosition", Make("RoofPoint", floor.transform).transform);
            Get<Transform>(floor, "roofPosition").localPosition = new Vector3(0, 1, 0);
            Set(floor, "managerOutline", Add<Animator>("managerOutline", floor.transform).gameObject);
            // The controller is stored in the floor field and in the array in the same statement.
            Set(floor, "managerAnimController", controllers[i] = Controller("Manager", floor.transform));
            Set(floor, "managerAnimController_new", newControllers[i] = Controller("ManagerNew", floor.transform));
            // managerOutline and both controllers are already set at this point, so Fill keeps
            // them. It fills 3 upgrade arrows and 2 manager objects.
            Fill(floor, ("imgUpgradeArrows", 3), ("managerGameObjects", 2));
            // These objects exist only after Fill, so this line has to stay after it.
            foreach (string hidden in new[] { "underConstructionAnimation", "managerAura", "managerShadow" }) Get<GameObject>(floor, hidden).SetActive(false);
            // The diamonds button is a child of the construction animation. It is active in the
            // hierarchy only while that animation is shown, which Program.Press checks.
            Wire(Btn("Btn_PayWithDiamonds", Get<GameObject>(floor, "underConstructionAnimation").transform), floor, "GUI_PayWithDiamonds");
            // The argument is the 1-based floor ID. It is stored as text, so the wired key reads
            // like "GUI_ActivateManagerAbility 3".
            Wire(Get<Button>(floor, "btnManagerBoost"), floors, "GUI_ActivateManagerAbility", i + 1);
            boxes[i] = Skeleton("Box", floor.transform);
            // This argument is the zero-based index i, unlike the 1-based ID used for the boost
            // button.
            Button level = Wire(Btn("LevelButton" + (i + 1), floor.transform), gui, "GUI_OpenFloorPanel", i);
            levelImages[i] = level.image;
            levelLabels[i] = Add<TextMeshProUGUI>("lblLevel", level.transform);

            var conveyor = Add<ConveyorAnimationsManager>("Conveyor" + (i + 1), floor.transform);
            conveyor.gameObject.AddComponent<BoxCollider2D>();
            conveyors[i] = conveyor;
            Set(conveyor, "parentFloor", floor);
            var animations = new GameObject[4];
            var lines = new ConveyorLine[4];
            // Line n+1 has n+1 workers, so one floor has 1+2+3+4 = 10 workers. Only Animations1
            // starts active.
            for (int n = 0; n < 4; n++)
            {
                animations[n] = Make("Animations" + (n + 1), conveyor.transform, n == 0);
                lines[n] = Add<ConveyorLine>("Line" + (n + 1), animations[n].transform);
                var belt = Add<ConveyorBelt>("Belt", lines[n].transform);
                // The belt skeleton reports "production" as lasting 6 seconds. Skeleton reads its
                // extra arguments as name and seconds pairs.
                Set(belt, "spineHandler", Skeleton("BeltSkeleton", belt.transform, "production", 6f));
                belt.idleAnimationName = "idle";
                belt.productionAnimationName = "production";
                var workers = new ConveyorWorker[n + 1];
                for (int w = 0; w <= n; w++)
                {
                    // Each worker is filled before its MeshRenderer is added.
                    workers[w] = Fill(Add<ConveyorWorker>("Worker" + (w + 1), lines[n].transform));
                    workers[w].gameObject.AddComponent<MeshRenderer>();
                }
                Set(lines[n], "belt", belt);
                Set(lines[n], "workers", workers);
            }
            Set(conveyor, "Animations", animations);
            Set(conveyor, "conveyorLines", lines);
        }

        // The idle timer starts after the floors, elevator and ground floor have read their managers.
        var idle = Add<IdleTimer>("IdleTimer");
        Set(floors, "elevator", elevator);
        Set(floors, "floorList", floorObjects);
        Set(floors, "conveyorManagers", conveyors);
        Set(floors, "roofTransform", Make("Roof").transform);
        Set(floors, "spineHandler", boxes);
        Set(floors, "imgFloorLevels", levelImages);
        Set(floors, "lblFloorLevels", levelLabels);
        Set(floors, "uiSfxManager", sfx);
        // The array fields set just above are left alone by Fill. The template arrays get 3 blank
        // objects each.
        Fill(floors, ("newFloorTemplates", 3), ("constructionTemplates", 3), ("btnUpgrades", 4), ("imgUpgradeArrows", 3), ("sprLevelButtons", 4));
        // All 6 templates are hidden: the 3 new-floor templates and the 3 construction templates.
        foreach (GameObject template in Get<GameObject[]>(floors, "newFloorTemplates").Concat(Get<GameObject[]>(floors, "constructionTemplates")))
        {
            template.SetActive(false);
        }
        // UpgradePanel reads btnUpgradeButton and btnUpgrades, so it must run after Fill has
        // created them.
        UpgradePanel(floors, "GUI_UpgradeFloor");

        // The elevator waits in the basement, below floor 1's waiting spot.
        elevator.transform.position = new Vector3(-3, 0, 0);
        // The collider is stored before Fill, so Fill does not replace it with a blank one on a
        // child.
        Set(elevator, "boxCollider", elevator.gameObject.AddComponent<BoxCollider2D>());
        Fill(elevator);

        basement.gameObject.AddComponent<BoxCollider2D>();
        Set(basement, "boxCollider", basement.GetComponent<BoxCollider2D>());
        Set(basement, "elevator", elevator);
        Set(basement, "uiSfxManager", sfx);
        Set(basement, "managerAnimController", Controller("Manager", basement.transform));
        Set(basement, "managerAnimController_new", Controller("ManagerNew", basement.transform));
        // Fill creates 4 upgrade step images, 3 arrows, 4 level sprites and 2 manager objects.
        Fill(basement, ("btnUpgrades", 4), ("imgUpgradeArrows", 3), ("sprLevelButtons", 4), ("managerGameObjects", 2));
        UpgradePanel(basement, "GUI_UpgradeBasementMachine");
        // This wiring takes no argument, unlike the per-floor boost wiring, so its key is just the
        // method name.
        Wire(Get<Button>(basement, "btnManagerBoost"), basement, "GUI_ActivateManagerAbility");
        foreach (string button in new[] { "BasementMachineLevelButton", "Btn_ElevatorArrow" })
        {
            // Both blank objects get an Image and a Button wired to the same call. They share one
            // WiredButtons entry, and Program.Call presses the first active one.
            Wire(Get<GameObject>(basement, button).AddComponent<Image>().gameObject.AddComponent<Button>(), gui, "GUI_OpenElevatorPanel");
        }

        // Four lift-truck workers, 4 units from the basement pipe, all listening to one tap area.
        ground.gameObject.AddComponent<BoxCollider2D>();
        tapArea.gameObject.AddComponent<BoxCollider2D>();
        Set(ground, "boxCollider", ground.GetComponent<BoxCollider2D>());
        Set(ground, "uiSfxManager", sfx);
        Set(ground, "managerAnimController", Controller("Manager", ground.transform));
        Set(ground, "managerAnimController_new", Controller("ManagerNew", ground.transform));
        var trucks = new LiftTruckWorker[4];
        for (int w = 0; w < 4; w++)
        {
            // The lift-truck workers start inactive.
            trucks[w] = Add<LiftTruckWorker>("LiftTruckWorker" + (w + 1), ground.transform, false);
            trucks[w].gameObject.AddComponent<MeshRenderer>();
            // All four workers share one tap area.
            Set(trucks[w], "groundFloorTapInput", tapArea);
            // Each worker starts at (4, -2, 0) and targets (0, -2, 0), so the trip is 4 units
            // along x.
            Set(trucks[w], "m_startPosition", new Vector3(4, -2, 0));
            Set(trucks[w], "m_targetPosition", new Vector3(0, -2, 0));
            Fill(trucks[w]);
        }
        Set(ground, "m_liftTruckWorkers", trucks);
        Fill(ground, ("btnUpgrades", 4), ("imgUpgradeArrows", 3), ("sprLevelButtons", 4), ("managerGameObjects", 2));
        UpgradePanel(ground, "GUI_UpgradeBasement");
        Wire(Get<Button>(ground, "btnManagerBoost"), ground, "GUI_ActivateManagerAbility");
        // The blank Image already exists, so only a Button is added.
        Wire(Get<Image>(ground, "imgBasementLevel").gameObject.AddComponent<Button>(), gui, "GUI_OpenGroundFloorPanel");

        Set(popup, "idleTimer", idle);
        Set(popup, "uiSfxManager", sfx);
        // The popup reuses the ground floor's and basement's own controllers rather than separate
        // ones.
        Set(popup, "groundFloorAnimationController", Get<ManagerAnimationController>(ground, "managerAnimController"));
        Set(popup, "groundFloorAnimationController_new", Get<ManagerAnimationController>(ground, "managerAnimController_new"));
        Set(popup, "elevatorAnimationController", Get<ManagerAnimationController>(basement, "managerAnimController"));
        Set(popup, "elevatorAnimationController_new", Get<ManagerAnimationController>(basement, "managerAnimController_new"));
        Set(popup, "floorAnimationController", controllers);
        Set(popup, "floorAnimationController_new", newControllers);
        // The prefab has a Button on its root and four image children.
        Set(popup, "hiredManagerPrefab", Prefab("HiredManagerItem", true, "Img_Avatar", "Img_Effect", "Progress_BG", "Progress_FG"));
        Label(Get<GameObject>(popup, "hiredManagerPrefab"), "Lbl_Name", "Lbl_Rank", "Lbl_EffectDuration", "Lbl_EffectDescription", "Lbl_EffectDescriptionMultiplier", "Lbl_RemainingTime");
        // Fill makes 3 activated-tab objects, 18 tab icons and 6 tab images.
        Fill(popup, ("sprManagerAvatars", 6), ("sprManagerEffects", 3), ("obj_activatedTabs", 3), ("spr_tabIcons", 18), ("img_tabImages", 6));
        // Only tab 0 stays active.
        Get<GameObject[]>(popup, "obj_activatedTabs")[1].SetActive(false);
        Get<GameObject[]>(popup, "obj_activatedTabs")[2].SetActive(false);
        Wire(Get<Button>(popup, "btn_hireManager"), popup, "GUI_HireManager");
        Wire(Get<GameObject>(popup, "unassignButton").AddComponent<Image>().gameObject.AddComponent<Button>(), popup, "GUI_UnassignManager");
        Wire(Get<Image>(popup, "img_tapToActivateManagerAbility").gameObject.AddComponent<Button>(), popup, "GUI_ActivateCurrentAssignedManagerAbility");

        Set(overview, "uiSfxManager", sfx);
        Set(overview, "FloorManagerPrefab", Prefab("OverviewFloorRow", true, "Img_Avatar", "Img_Effect", "Progress_BG", "Progress_FG", "Img_BtnEffect"));
        Label(Get<GameObject>(overview, "FloorManagerPrefab"), "Lbl_Elevator_Level", "Lbl_Name", "Lbl_Rank", "Lbl_EffectDuration", "Lbl_EffectDescription",
            "Lbl_EffectMultiplier", "Lbl_Floor_Production", "Lbl_AbilityTime");
        Fill(overview, ("sprManagerAvatars", 6), ("sprManagerEffects", 3));

        Set(idle, "guiHandler", gui);
        Set(idle, "sfxManager", sfx);
        Set(idle, "redeemableCoins", coin);
        Fill(idle);
        // The idle-cash panel has one Animator: IdleTimer opens it, GUI_Handler closes it.
        Set(gui, "idleCashPanelAnimator", Get<Animator>(idle, "idleCashAnimator"));
        Wire(Get<Button>(idle, "btnRedeemWithAds"), idle, "GUI_ShowRewardedAd");
        // Redeeming pays the idle cash and closes the panel.
        Button redeem = Wire(Btn("Btn_Redeem", idle.transform), idle, "GUI_PopulateRedeemableCoins");
        // The button now has two listeners. A click runs GUI_PopulateRedeemableCoins and then
        // GUI_CloseIdleCashPanel, and each call has its own WiredButtons key.
        Wire(redeem, gui, "GUI_CloseIdleCashPanel");

        Set(adBoost, "uiSfxManager", sfx);
        Fill(adBoost);

        Set(inventory, "sfxManager", sfx);
        GameObject boostRow = Prefab("ActiveBoostRow", false, "Img_Boost");
        Label(boostRow, "Lbl_Effect", "Lbl_Time");
        // The active-boost row gets four colour skeletons, each with a loop control.
        foreach (string colour in new[] { "Blue", "Cyan", "Yellow", "Purple" })
        {
            Skeleton("Lightning" + colour, boostRow.transform).gameObject.AddComponent<BoosterLightningLoopControl>();
        }
        Set(inventory, "objActiveBoostPrefab", boostRow);
        foreach (string stock in new[] { "objBlueStock1Prefab", "objBlueStock3Prefab", "objCyanStockPrefab", "objYellowStock1Prefab", "objYellowStock3Prefab", "objPurpleStockPrefab" })
        {
            // The item name comes from the field name. For example, "objBlueStock1Prefab" becomes
            // "BlueStock1Prefab" and then "BlueStock1Item".
            GameObject item = Prefab(stock.Substring(3).Replace("Prefab", "Item"), true);
            Label(item, "Lbl_Stock");
            Set(inventory, stock, item);
        }
        Set(inventory, "multipliers", new[] { "2x", "4x", "10x", "50x" });
        // Six descriptions are set, listed in the same order as the six stock prefabs above.
        Set(inventory, "descriptions", new[] { "Blue booster: 2x income for 1 hour", "Blue booster pack: 2x income for 12 hours",
            "Cyan booster: 4x income for 7 days", "Yellow booster: 10x income for 1 hour", "Yellow booster pack: 10x income for 12 hours", "Purple booster: 50x income for 1 hour" });
        // Each fanfare keeps the text before the colon. "Blue booster: 2x income for 1 hour"
        // becomes "Blue booster activated!".
        Set(inventory, "fanfareDescriptions", Get<string[]>(inventory, "descriptions").Select(d => d.Split(':')[0] + " activated!").ToArray());
        Fill(inventory, ("objActiveBoosts", 1), ("boostSprites", 4), ("boostStockSprites", 6));

        // Six prices are set, one for each booster index.
        Set(shop, "boosterPrices", new[] { 200, 500, 1000, 400, 1000, 2000 });
        Set(shop, "sfxManager", sfx);
        // Fill makes 8 blank price labels.
        Fill(shop, ("lblIAPPrices", 8));

        Set(player, "idleTimer", idle);
        Fill(player);

        // Two buttons are built: one named for the coin type and one for the diamond type.
        foreach (NewFloorButton.ButtonType type in new[] { NewFloorButton.ButtonType.NORMAL, NewFloorButton.ButtonType.DIAMONDS })
        {
            var button = Add<NewFloorButton>(type == NewFloorButton.ButtonType.NORMAL ? "NewFloorButtonCoins" : "NewFloorButtonDiamonds");
            button.gameObject.AddComponent<BoxCollider2D>();
            Set(button, "m_buttonType", type);
            // The disabled colour is opaque mid-grey.
            Set(button, "disabled", new Color(0.5f, 0.5f, 0.5f, 1f));
            Set(button, "sfxManager", sfx);
            Fill(button);
        }

        Set(gui, "sfxManager", sfx);
        Set(gui, "basementMachine", basement);
        Set(gui, "boosterLightningAnimSpeed", shopLightning);
        Set(gui, "boosterInventoryLightningAnimSpeed", inventoryLightning);
        Set(gui, "boostShopHandler", shop);
        // Both arrays hold 21 entries: the 21 affirmative images here and the 21 affirmation clips
        // on UI_SFX.
        Fill(gui, ("affirmativeImages", 21));
        Get<GameObject>(gui, "mapElements").SetActive(false);
        Get<GameObject>(gui, "cheatsObject").SetActive(false);
        // The shop and inventory buttons also start their panels' lightning loops.
        Wire(Wire(Btn("Btn_Shop", gui.transform), gui, "GUI_OpenShopPanel"), shopLightning, "ANIM_OnShopOpen");
        Wire(Wire(Btn("Btn_Inventory", gui.transform), gui, "GUI_OpenBoostInventoryPanel"), inventoryLightning, "ANIM_OnShopOpen");
    }

    private static ManagerAnimationController Controller(string name, Transform parent)
    {
        // Each controller gets 3 blank effect objects. Both of its manager objects start hidden.
        var controller = Fill(Add<ManagerAnimationController>(name, parent), ("managerEffects", 3));
        Get<GameObject>(controller, "managerGameObject").SetActive(false);
        Get<GameObject>(controller, "managerEffectGameObject").SetActive(false);
        return controller;
    }

    /// <summary>
    /// Enumerable.Range(1, loops) names the loops Loop1 to LoopN. With loops = 0 the array is
    /// empty.
    /// </summary>
    private static BoosterLightningAnimSpeed Lightning(string name, int loops)
    {
        var speed = Add<BoosterLightningAnimSpeed>(name);
        // The speed threshold runs from 0.8 to 1.2.
        Set(speed, "animationSpeedThreshold", new Vector2(0.8f, 1.2f));
        Set(speed, "lightningAnimations", Enumerable.Range(1, loops)
            .Select(i => Skeleton("Loop" + i, speed.transform).gameObject.AddComponent<BoosterLightningLoopControl>()).ToArray());
        // Fill runs last and makes 6 booster animations. It leaves the lightningAnimations array
        // set just above untouched.
        return Fill(speed, ("boosterAnims", 6));
    }

    /// <summary>The x1/x10/x50/max buttons and the upgrade button of an upgrade panel.</summary>
    private static void UpgradePanel(Component owner, string upgradeMethod)
    {
        // The upgrade button is wired with no argument.
        Wire(Get<Button>(owner, "btnUpgradeButton"), owner, upgradeMethod);
        Image[] steps = Get<Image[]>(owner, "btnUpgrades");
        for (int i = 0; i < steps.Length; i++)
        {
            // Each step button passes its index 0 to 3, so the x1 button passes 0 and the max
            // button passes 3.
            Wire(steps[i].gameObject.AddComponent<Button>(), owner, "GUI_ActivateUpgradeSliderButton", i);
        }
    }

    /// <summary>A prefab asset with image children (and a Button with its Image on the root).</summary>
    private static GameObject Prefab(string name, bool button, params string[] images)
    {
        GameObject root = Make(name);
        Engine.MakePrefab(root);
        if (button)
        {
            // The Image is added before the Button.
            root.AddComponent<Image>();
            root.AddComponent<Button>();
        }
        foreach (string image in images) Add<Image>(image, root.transform);
        return root;
    }

    private static void Label(GameObject parent, params string[] names)
    {
        // Each label is a separate child object named after the label.
        foreach (string name in names) Add<TextMeshProUGUI>(name, parent.transform);
    }
}
