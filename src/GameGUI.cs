/*
 * Drives the in-game screen of a tapping game on Unity's immediate-mode GUI. It loads its textures
 * in the background and shows a spinner until they are ready, then draws each frame from an Engine
 * that holds the score and buildings. Update moves the slide values of the info, market and share
 * panels, steps the achievement popup queue and handles the back key. OnGUI draws the tap cookie
 * on the left, the building list or a sliding panel on the right, and the gold buttons along the
 * bottom. A 50 ms thread timer and two coroutines advance the engine and check achievements, and
 * progress is saved when the object is destroyed or the app pauses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading;
using System.Globalization;

/// <summary>
/// Game GUI Engine
/// </summary>
public class GameGUI : MonoBehaviour {

    #region [-- private values --]

    /// <summary>
    /// Created in Start and used by every draw and timer method after that; all score, building and
    /// upgrade data is read from it.
    /// </summary>
    private Engine engine; // game engine for logic

    /// <summary>
    /// Full-screen background for the normal layout; back2 replaces it while the statistics screen
    /// is open.
    /// </summary>
    private Texture2D back;
    private Texture2D back2;
    private Texture2D itemImageSmall; // "score" icon
    private Texture2D plusIcon; // all ok icon

    /// <summary>
    /// The building chosen with an info button in DrawItem; DrawItemInfo reads it only while
    /// slideInfo is above zero.
    /// </summary>
    private BuildingClass showInfo; // info display
    private GUILayoutOption[] opts;
    private Achievements achive;

    /// <summary>
    /// Set in OnDestroy so that the two timer coroutines leave their loops.
    /// </summary>
    private bool needStopAll;
    /// <summary>
    /// Open amount of the item info panel, from 0 (hidden) to 1 (fully shown), moved toward
    /// needShowInfo by Update.
    /// </summary>
    private float slideInfo;
    private bool needShowInfo;
    private bool needShowStatistics;
    /// <summary>
    /// Scroll offset of the achievements list on the statistics screen; changed by drag, by inertia
    /// and by the scroll view itself.
    /// </summary>
    private Vector2 scroll;
    private Vector2 scrollItemInfo;
    /// <summary>
    /// Last touch position seen, so each drag event adds only the movement since the previous
    /// event.
    /// </summary>
    private Vector2 prewDrag;
    /// <summary>
    /// Where the current touch began; a drag scrolls only if it began on the right half of the
    /// screen.
    /// </summary>
    private Vector2 startDrag;
    private NumberFormatInfo nfi; // for replace Kilo to K
    private bool touching; // a finger is down
    private Dictionary<int, Texture2D> AchievementIcons;
    private Dictionary<int, Texture2D> BuildingIcons;
    private Dictionary<int, Texture2D> BuildingBg;
    private Dictionary<int, Texture2D> BuildingJunk;
    private Dictionary<int, Texture2D> UpgradeIcons;
    private Dictionary<int, Texture2D> MarketIcons;
    /// <summary>
    /// Recomputed every Update as 10% of the screen height and used for the close buttons and the
    /// top menu buttons.
    /// </summary>
    private float buttonHeight;
    /// <summary>
    /// -1 means no achievement's share row is open; Update sets it back to -1 once shareSlide
    /// reaches 0.
    /// </summary>
    private int shareIndex; // what share button to show
    private float shareSlide;
    private bool needShowShare;
    /// <summary>
    /// Calls TickTimer every 50 ms from a System.Threading.Timer callback, which runs on a
    /// thread-pool thread and not on Unity's main thread.
    /// </summary>
    private Timer tmr; // for fast timer 50 ms
    /// <summary>
    /// Height kept clear at the bottom for the ad banner: 13.5% of the screen height, or 0 when the
    /// banner is hidden.
    /// </summary>
    private float bannerPadding;
    private float marketSlide;
    private bool needShowMarket;
    /// <summary>
    /// True until LoadAssets has filled the icon dictionaries; while it is set OnGUI draws only the
    /// loading screen, so no dictionary is read before it exists.
    /// </summary>
    private bool isLoading;

    // ачивки, которые нужно показать
    private Queue<PopupAchieve> achieveQueue;
    private PopupAchieve currentAchieveShow; // какая ачивка показывается сейчас

    #endregion
    #region [-- Unity Methods --]

    /// <summary>
    /// Initialize all values
    /// </summary>
    void Awake()
    {
        // Set before the coroutine starts so the first OnGUI call already shows the loading
        // screen.
        isLoading = true;
        plusIcon = Resources.Load("Textures/Plus") as Texture2D;
        back = Resources.Load("Textures/fon") as Texture2D;
        back2 = Resources.Load("Textures/fon2") as Texture2D;
        itemImageSmall = Resources.Load("Textures/itemSmall") as Texture2D;

        // The larger icon sets are loaded in a coroutine so that the loading screen can be drawn
        // first.
        StartCoroutine(LoadAssets());
    }

    /// <summary>
    /// Initialize all larger values
    /// </summary>
    void Start()
    {
        // The queue must exist before the OpenAchievement handler is attached below, because
        // ShowAchive adds to it.
        achieveQueue = new Queue<PopupAchieve>();
        engine = new Engine();
        engine.Init();
        achive = new Achievements();
        achive.Init();
        // The engine gets the achievements object before any timer runs, since both coroutines
        // call engine.CheckAchievements.
        engine.Achieve = achive;
        achive.OpenAchievement += ShowAchive;
        Settings.Instance.ToString();
        // Passing false ignores user overrides of en-US; the NumberFormat of a new, writable
        // CultureInfo can be changed, so the group separator can be set to a dot.
        nfi = new CultureInfo("en-US", false).NumberFormat;
        nfi.NumberGroupSeparator = ".";        

        // Touch handlers feed the drag scrolling of the statistics list and the info panel.
        TouchHelper.Instance.OnTouchDownEvent += OnTouchDown;
        TouchHelper.Instance.OnTouchUpEvent += OnTouchUp;
        TouchHelper.Instance.OnDragEvent += OnDrag;

        // Both coroutines run their first pass at once and then wait on their own intervals.
        StartCoroutine(MinuteTimer());
        StartCoroutine(AchieveTimer());

        // таймер на 50 мс для большей точности
        tmr = new Timer((obj) =>
        {
            // Fires after 1 ms and then every 50 ms, and always passes a fixed step of 0.05 s to
            // the engine whatever time has really passed between calls.
            TickTimer();
        }, null, 1, 50);

        if (!Settings.Instance.HideBanner)
        {
            // The banner is shown only if it has not been removed, for example by the "noad"
            // purchase in DrawMarketRemoveAdmob.
            AdMobSelector.Instance.Show();
        }
        // Clears any pending purchase wait, which would otherwise disable the market panel's
        // buttons.
        IAPManager.Instance.isWaitResult = false;
    }

    /// <summary>
    /// Save progress on exit
    /// </summary>
    void OnDestroy()
    {
        // save progress
        engine.Save();
        // The thread timer is stopped here so that it no longer calls into the engine once the
        // scene is gone.
        tmr.Dispose();
        // Makes the coroutine loops exit at their next check.
        needStopAll = true;
        AdMobSelector.Instance.Hide();
    }

    /// <summary>
    /// Check achievements
    /// </summary>
    /// <returns></returns>
    IEnumerator AchieveTimer()
    {
        // Checks achievements every 5 seconds with false; the minute timer does the same check
        // with true.
        while (!needStopAll)
        {
            engine.CheckAchievements(false);

            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Minute timer + check achievements
    /// </summary>
    /// <returns></returns>
    IEnumerator MinuteTimer()
    {
        while (!needStopAll)
        {
            // Runs once a minute, together with an achievement check that passes true.
            engine.UltimateProc();
            engine.CheckAchievements(true);
            yield return new WaitForSeconds(60);
        }
    }

    IEnumerator LoadAssets()
    {
        // Waits about one frame so the loading screen is drawn before the loading blocks the main
        // thread.
        yield return new WaitForSeconds(Time.deltaTime);
        // Each folder's textures are keyed by their file name parsed as an int. A name that is not
        // a number makes Int32.Parse throw, and two textures with the same number make
        // ToDictionary throw.
        AchievementIcons = Resources.LoadAll("Textures/_Achievemnts").Select(o => o as Texture2D).ToDictionary(o => Int32.Parse(o.name));
        BuildingIcons = Resources.LoadAll("Textures/_Buildings").Select(o => o as Texture2D).ToDictionary(o => Int32.Parse(o.name));
        UpgradeIcons = Resources.LoadAll("Textures/_Upgrades").Select(o => o as Texture2D).ToDictionary(o => Int32.Parse(o.name));
        BuildingBg = Resources.LoadAll("Textures/_BuildingsBg").Select(o => o as Texture2D).ToDictionary(o => Int32.Parse(o.name));
        MarketIcons = Resources.LoadAll("Textures/_MarketIcons").Select(o => o as Texture2D).ToDictionary(o => Int32.Parse(o.name));
        // The key layout is read by other methods: MarketIcons uses 0 for the gold button, 1 for
        // the free coin row, index+1 for each gold pack and -1 for banner removal.
        BuildingJunk = Resources.LoadAll("Textures/_BuildingsJunk").Select(o => o as Texture2D).ToDictionary(o => Int32.Parse(o.name));

        // Frees assets no longer referenced after the bulk load.
        Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(Time.deltaTime);
        // Cleared last, so OnGUI starts drawing the game only when every dictionary is filled.
        isLoading = false;
    }

    void TickTimer()
    {
        // Runs on the timer thread, 20 times a second, with a 0.05 s step each time.
        engine.Tick(0.05f);
    }

    /// <summary>
    /// Showing achieve confetti
    /// </summary>
    /// <param name="id"></param>
    private void ShowAchive(int id)
    {
        // Saving is requested before the popup is queued; the popup is shown later by Update.
        engine.NeedSave();

        // добавляем в очередь на показ
        achieveQueue.Enqueue(new PopupAchieve(id));
    }
    #region [-- controls --]

    void OnTouchDown(Vector2 pos, int key)
    {
        // touching stops the inertia scrolling in Update while the finger is down.
        touching = true;
        prewDrag = pos;
        startDrag = pos;
    }

    void OnTouchUp(Vector2 pos, int key)
    {
        touching = false;
    }

    void OnDrag(Vector2 pos, int key)
    {
        // Only drags that began on the right half scroll, because both scrollable lists are drawn
        // there.
        if (startDrag.x > Screen.width / 2)
        {
            if (needShowStatistics)
            {
                // The finger's vertical movement since the last event is added straight to the
                // scroll offset.
                scroll.y += pos.y - prewDrag.y;
            }
            if (needShowInfo)
            {
                scrollItemInfo.y += pos.y - prewDrag.y;
            }
        }
        // Updated for every drag, even ones that scroll nothing, so the next delta starts from
        // here.
        prewDrag = pos;
    }

    #endregion
    /// <summary>
    /// Game logic
    /// </summary>
    void Update()
    {
        // The engine is updated here on the main thread, in addition to the timer thread's Tick
        // calls.
        engine.Update();
        // The screen stays on while this scene runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // если есть ачивка отображаемая, то меняем время её отображения
        if (currentAchieveShow != null)
        {
            // One popup at a time: its LifeTime counts down in seconds, and once it is below zero
            // the next queued achievement can take its place.
            currentAchieveShow.LifeTime -= Time.deltaTime;

            if (currentAchieveShow.LifeTime < 0)
            {
                currentAchieveShow = null;
            }
        }

        // Dequeued in the same frame the last popup ended, and the sound plays once per popup.
        if (currentAchieveShow == null && achieveQueue.Count > 0)
        {
            currentAchieveShow = achieveQueue.Dequeue();

            SoundManager.Instance.Play("achieve");
        }

        // Inertia from TouchHelper keeps the statistics list scrolling after release, scaled by 5.
        if (!touching && needShowStatistics)
        {
            float inertiaValue = TouchHelper.Instance.inertia.y * 5f;
            scroll.y += inertiaValue;
        }
        // Updated every frame so that a change in resolution or orientation is picked up.
        buttonHeight = Screen.height * 0.10F;
        if (needShowInfo)
        {
            // At 5 units per second each panel takes about 0.2 s to open or close; at 60 fps that
            // is about 0.083 per frame, so about 12 frames.
            slideInfo = Mathf.Clamp01(slideInfo + Time.deltaTime * 5f);
        }
        else
        {
            slideInfo = Mathf.Clamp01(slideInfo - Time.deltaTime * 5f);
        }
        if (needShowShare)
        {
            shareSlide = Mathf.Clamp01(shareSlide + Time.deltaTime * 5f);
        }
        else
        {
            shareSlide = Mathf.Clamp01(shareSlide - Time.deltaTime * 5f);
        }
        // This check comes after the slide step, so a share button that sets shareSlide to 0 in
        // OnGUI has already moved above 0 on the next Update and keeps its shareIndex.
        if (shareSlide == 0)
        {
            shareIndex = -1;
        }
        if (needShowMarket)
        {
            marketSlide = Mathf.Clamp01(marketSlide + Time.deltaTime * 5f);
        }
        else
        {
            marketSlide = Mathf.Clamp01(marketSlide - Time.deltaTime * 5f);
        }
        // Back closes the topmost layer in this order: statistics, then item info, then market;
        // only when none is open does it save and leave for the main menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SoundManager.Instance.Play("click");
            if (needShowStatistics)
            {
                needShowStatistics = false;
                shareIndex = -1;
                needShowShare = false;
            }
            else if (needShowInfo)
            {
                needShowInfo = false;
            }
            else if (needShowMarket)
            {
                needShowMarket = false;
            }
            else
            {
                // Saved before the scene change; OnDestroy also saves when the scene unloads.
                engine.Save();
                Application.LoadLevel("MainMenu");
            }
        }
    }

    /// <summary>
    /// Main game GUI draw method
    /// </summary>
    void OnGUI()
    {
        // The skin is configured on every GUI pass before anything is drawn.
        GUIPlus.ConfigSkin();
        if (isLoading)
        {
            // This loading branch loads the background with Resources.Load on every GUI call while
            // loading is in progress.
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Resources.Load("Textures/MainMenuBg") as Texture2D, ScaleMode.ScaleAndCrop);
            var labelStyle = new GUIStyle("center.H1");
            GUI.Label(GUIPlus.ScreenRect, string.Empty, labelStyle);
            float loadingSize = Screen.height * 0.5f;
            // The spinner turns 100 degrees per real second around the screen centre.
            var rot = Time.realtimeSinceStartup * 100;
            var oldValue = GUI.matrix;
            GUIUtility.RotateAroundPivot(rot, GUIPlus.ScreenCenter);
            GUI.Label(new Rect(Screen.width / 2f - loadingSize / 2, Screen.height / 2f - loadingSize / 2, loadingSize, loadingSize), string.Empty, "item_button");
            // The matrix is restored so that the rotation does not affect any later GUI drawing.
            GUI.matrix = oldValue;
            return;
        }

        // An invisible button over the last popup rectangle lets a tap end the popup; LifeTime 0
        // falls below zero on the next Update.
        if (currentAchieveShow != null && GUI.Button(currentAchieveShow.Position, string.Empty, GUIStyle.none))
        {
            currentAchieveShow.LifeTime = 0;
        }
        // Every layout below subtracts this bottom margin so nothing is drawn under the banner.
        bannerPadding = Screen.height * 0.135f;
        if (Settings.Instance.HideBanner)
        {
            bannerPadding = 0;
        }
        if (needShowStatistics)
        {
            float padding = Screen.height * 0.01f;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), back2);
            ShowStatistics(new Rect(padding, padding, Screen.width - padding * 2, Screen.height - (padding) - bannerPadding));
        }
        else
        {
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), back);

            // The left panel also leaves 13.5% of the screen height clear at the bottom, for the
            // gold button row drawn by DrawMarketButtons.
            var leftPanelPosition = new Rect(0, 0, Screen.width * 0.5f, Screen.height - bannerPadding - Screen.height * 0.135f);
            GUILayout.BeginArea(leftPanelPosition);
            LeftPanel();
            GUILayout.EndArea();

            float panelPadding = Screen.height * 0.01f;
            var rightPanelPosition = new Rect(Screen.width * .5f + panelPadding, 0 + panelPadding, Screen.width * .5f - panelPadding * 2, Screen.height - bannerPadding - panelPadding * 2);
            // The info panel is hidden while the market is even partly open, so the market takes
            // its place.
            if (slideInfo > 0 && marketSlide == 0)
            {
                DrawItemInfo(rightPanelPosition);
            }
            if (marketSlide > 0)
            {
                DrawMarketPanel(rightPanelPosition);
            }
            // The building list is drawn until the info panel is fully open; RightPanel narrows it
            // as the side panels slide in.
            if (slideInfo < 1)
            {
                RightPanel(rightPanelPosition);
            }
            float width = Screen.height * 0.156f;
            float height = Screen.height * 0.135f;
            // The button row is placed above the banner margin, across the width of the screen.
            DrawMarketButtons(new Rect(panelPadding, Screen.height - height - panelPadding - bannerPadding, Screen.width - width - panelPadding, height));
        }

        if (currentAchieveShow != null)
        {
            // show is a third of the remaining LifeTime, so with 3 s left it is 1 and at 0 s it is
            // 0.
            float show = currentAchieveShow.LifeTime / 3;
            float sizeX = Screen.width * 0.4f;
            float sizeY = Screen.height * 0.22f;
            float imageSize = Screen.height * 0.08f;
            int paddingX = (int)(Screen.width * 0.05f);
            int paddingY = (int)(Screen.height * 0.03f);
            GUI.skin.customStyles[11].padding = new RectOffset(paddingX, paddingX, paddingY, paddingY);
            // The popup stays fully opaque while show is at least 0.1 (LifeTime 0.3 s) and fades
            // out over its last 0.3 s.
            GUI.color = new Color(1f, 1f, 1f, Mathf.Clamp01(show * 10f));
            // Its top edge is the centred position scaled by show, so the window moves up toward
            // the top of the screen as LifeTime runs out.
            currentAchieveShow.Position = new Rect(
                Screen.width / 2 - sizeX / 2,
                (int)((Screen.height / 2 - sizeY / 2) * show),
                sizeX, sizeY);
            GUILayout.BeginArea(currentAchieveShow.Position, string.Empty, "achieve_window");

            var row = string.Format("<b>{0}</b>", L._("unlocked"));
            GUILayout.Label(row);
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            var imageRect = GUILayoutUtility.GetAspectRect(1, GUILayout.Width(imageSize));
            // The icon is drawn only if a texture exists for the index; the name and description
            // still come from localization keys built from the index.
            if (AchievementIcons.ContainsKey(currentAchieveShow.AchieveIndex))
            {
                GUI.DrawTexture(imageRect, AchievementIcons[currentAchieveShow.AchieveIndex], ScaleMode.StretchToFill);
            }
            GUILayout.Space(paddingX / 10);
            GUILayout.BeginVertical();
            GUILayout.Label(L._("achieve_" + currentAchieveShow.AchieveIndex));
            GUILayout.Label(L._("achieve_desc_" + currentAchieveShow.AchieveIndex));
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            GUILayout.EndArea();
            // This overlay is visible only while show is above 5/6 (more than 2.5 s of LifeTime)
            // and fades to nothing across that range.
            GUI.color = new Color(1f, 1f, 1f, Mathf.Clamp01(show * 6f - 5f));
            GUI.DrawTexture(currentAchieveShow.Position, GUI.skin.customStyles[11].active.background);
            GUI.color = Color.white;
        }
    }

    #region [-- market --]

    /// <summary>
    /// draw market panel
    /// </summary>
    /// <param name="position"></param>
    private void DrawMarketPanel(Rect position)
    {
        // While a purchase result is pending every market control is disabled; GUI.enabled is set
        // back before the close button so the panel can always be closed.
        if (IAPManager.Instance.isWaitResult)
        {
            GUI.enabled = false;
        }

        // The free coin row is offered until all three stored share flags equal 1.
        bool isAllPossible = PlayerPrefsFile.GetInt("sharedT", 0) == 1
            && PlayerPrefsFile.GetInt("sharedF", 0) == 1
            && PlayerPrefsFile.GetInt("sharedV", 0) == 1;

        // ui stuff
        int[] prices = {3, 9, 15, 30, 60, 120};
        // prices[i] and count[i] are passed to DrawMarketItem as its count and price parameters,
        // in that order.
        int[] count = {1, 3, 5, 10, 20, 40};

        float padding = (int)(position.height * 0.025f);

        // One row for each pack, plus one for banner removal if the banner is shown, plus one for
        // the free coin row if it is still offered.
        int itemsCount = prices.Length;
        if (!Settings.Instance.HideBanner) itemsCount ++;
        if (!isAllPossible) itemsCount ++;

        // Each row gets an equal share of the height left after the close button. For example,
        // with a height of 600, buttonHeight 80, padding 15 and 8 rows: (600 - 80 - 15) / 8 - 15 =
        // 48.1.
        float size = (position.height - buttonHeight - padding) / itemsCount - padding;
        // The group grows from the right edge as marketSlide goes from 0 to 1, and the inner area
        // keeps the full width, so the content is revealed by clipping rather than squeezed.
        GUI.BeginGroup(new Rect(
            position.x + position.width * (1f - marketSlide),
            position.y,
            position.width * marketSlide,
            position.height));

        GUILayout.BeginArea(new Rect(0f, 0f, position.width, position.height));
        GUILayout.BeginVertical();
        if (!isAllPossible)
        {
            DrawMarketShare(size);
            GUILayout.Space(padding);
        }
        for (int i = 0; i < prices.Length; i++)
        {
            DrawMarketItem(i, size, prices[i], count[i]);
            GUILayout.Space(padding);
        }
        // The remove-banner row is passed a price of 1.
        if (!Settings.Instance.HideBanner) DrawMarketRemoveAdmob(size, 1);
        GUI.enabled = true;
        if (GUIPlus.Button(L._("close"), GUILayout.Height(buttonHeight), GUILayout.Width(position.width)))
        {
            needShowMarket = false;
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();
        GUI.EndGroup();
    }

    /// <summary>
    /// Draw share item
    /// </summary>
    /// <param name="size"></param>
    private void DrawMarketShare(float size)
    {
        // A copy of the box style with no padding, so the icon fills the row's full height.
        var newStyle = new GUIStyle("box");
        newStyle.padding = new RectOffset();

        GUILayout.BeginHorizontal(newStyle, GUILayout.Height(size));
        var rect = GUILayoutUtility.GetAspectRect(1, GUILayout.Width(size), GUILayout.Height(size));
        GUI.DrawTexture(rect, MarketIcons[1]);
        GUI.Label(rect, string.Empty, "icon_frame");
        GUILayout.Space(size * 0.1f);
        // This label expands to fill the row and pushes the optional "Free" badge to the right
        // end.
        GUILayout.Label(string.Format("{0}", L._("free_coin")), new GUIStyle("label") { alignment = TextAnchor.MiddleLeft }, GUILayout.ExpandWidth(true), GUILayout.Height(size));
        if (PluginManager.adsAvaliable)
        {
            GUILayout.Label("Free", "icon_frame", GUILayout.Width(size * 1.5f), GUILayout.Height(size));
        }
        GUILayout.EndHorizontal();
        // GetLastRect after EndHorizontal is the whole row, so the invisible button covers it; the
        // click does something only when ads are available.
        if (GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none) && PluginManager.adsAvaliable)
        {
            Debug.Log("add free");
            PluginManager.Instance.FreeGold();
        }
    }

    /// <summary>
    /// draw remove admob banner on market
    /// </summary>
    /// <param name="size">shared size for all</param>
    /// <param name="price">price in gold</param>
    private void DrawMarketRemoveAdmob(float size, int price)
    {
        var newStyle = new GUIStyle("box");
        newStyle.padding = new RectOffset();

        GUILayout.BeginHorizontal(newStyle, GUILayout.Height(size));
        var rect = GUILayoutUtility.GetAspectRect(1, GUILayout.Width(size), GUILayout.Height(size));
        // Key -1 in MarketIcons is the banner removal icon.
        GUI.DrawTexture(rect, MarketIcons[-1]);
        GUI.Label(rect, string.Empty, "icon_frame");
        GUILayout.Space(size * 0.1f);
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Label(string.Format("{0}", L._("remove_banner")));
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        // "C0" formats the price as currency in the current culture, with no decimals.
        GUILayout.Label(price.ToString("C0"), "icon_frame", GUILayout.Width(size), GUILayout.Height(size));
        GUILayout.EndHorizontal();
        if (GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
        {
            // The banner is removed only in the success callback, not when the purchase starts.
            IAPManager.Instance.PurchaseItem("noad", false, () =>
            {
                Settings.Instance.RemoveBanner();
            });
        }
    }

    /// <summary>
    /// draw market items
    /// </summary>
    /// <param name="size">shared size for all</param>
    /// <param name="count">count items to gold</param>
    /// <param name="price">price in gold</param>
    private void DrawMarketItem(int index, float size, int count, int price)
    {
        var newStyle = new GUIStyle("box");
        newStyle.padding = new RectOffset();

        GUILayout.BeginHorizontal(newStyle, GUILayout.Height(size));
        var rect = GUILayoutUtility.GetAspectRect(1, GUILayout.Width(size), GUILayout.Height(size));
        // Icons for the packs start at key 1, so pack 0 uses the same icon as the free coin row.
        GUI.DrawTexture(rect, MarketIcons[index + 1]);
        GUI.Label(rect, string.Empty, "icon_frame");
        GUILayout.Space(size * 0.1f);
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        // The first pack shows a single number. The others show their total and its breakdown; for
        // example, called with count 9 and price 3, the row reads 12 and "(9 + 3 bonus)".
        if (index == 0)
        {
            GUILayout.Label(string.Format("{0} {1}", count, L._("market_item")));
        }
        else
        {
            GUILayout.Label(string.Format("{0} {1}", count + price, L._("market_pack")));
            GUILayout.Label(string.Format("({0} + <color=orange>{1} {2}</color>)", count, price, L._("bonus")));
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.Label(price.ToString("C0"), "icon_frame", GUILayout.Width(size), GUILayout.Height(size));
        GUILayout.EndHorizontal();
        // Жмякнули что бы добавить голду
        if (GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
        {
            // The total added matches the label: for index > 0 it is count + price, as in the
            // example above, and for index 0 it is count alone.
            if (index > 0)
            {
                count += price;
            }
            // The product id is "goldcookie_" plus the row index, and gold is added only in the
            // success callback.
            IAPManager.Instance.PurchaseItem("goldcookie_" + index, true, () =>
            {
                Settings.Instance.AddGold(count);
            });
        }
    }

    /// <summary>
    /// Draw market buttons
    /// </summary>
    /// <param name="position">Area rest for market</param>
    private void DrawMarketButtons(Rect position)
    {
        GUILayout.BeginArea(position);
        GUILayout.BeginHorizontal();
        // Truncated to whole pixels so that both square buttons line up.
        float size = (int)position.height;
        // Покупка за голду
        if (GUILayout.Button(string.Empty, "menu_button.H1", GUILayout.Height(size), GUILayout.Width(size)))
        {
            // With enough gold the button starts premium time, takes one gold and saves; otherwise
            // it opens the market.
            if (Settings.Instance.Gold >= Settings.GOLD_BONUS_COST)
            {
                engine.AddPremiumTime();
                Settings.Instance.Gold--;
                Settings.Instance.SavePrem();
            }
            else
            {
                needShowMarket = true;
            }
        }
        var goldRect = GUILayoutUtility.GetLastRect();
        // The gold icon and count are drawn over the button's rectangle after the button itself.
        GUI.DrawTexture(goldRect, MarketIcons[0]);
        GUIPlus.GUILabel(goldRect, Settings.Instance.Gold.ToString(), "center.H1");
        GUILayout.Space(size * 0.1f);
        // Плюсик из вне
        if (GUILayout.Button(plusIcon, "menu_button.H1", GUILayout.Height(size), GUILayout.Width(size)))
        {
            // Toggles the market, while the gold button can only open it.
            needShowMarket = !needShowMarket;
        }

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    #endregion
    #region [-- statistics --]

    /// <summary>
    /// Статистика
    /// </summary>
    private void ShowStatistics(Rect position)
    {
        // Padding scales with the panel height; the left half holds the totals and the right half
        // holds the achievements list.
        int padding = (int)(position.height * 0.05f);
        int paddingY = (int)(position.height * 0.05f);
        float half = position.width / 2 - (padding);
        // The left column is half the panel width minus the padding.
        GUILayout.BeginArea(new Rect(position.x + padding, position.y + paddingY, half, position.height - paddingY));
        var centerTitle = new GUIStyle("Score.H1");
        centerTitle.alignment = TextAnchor.MiddleLeft;
        GUILayout.Label("<b>" + L._("general") + "</b>", centerTitle);
        GUILayout.Space(paddingY);
        DrawProperty(L._("current_score"), GUIPlus.NumericalToHumanity(engine.Score));
        DrawProperty(L._("all_score"), GUIPlus.NumericalToHumanity(engine.TotalScore));
        DrawProperty(L._("buildings"), FormatNumbers(engine.BuildingsSumm));
        DrawProperty(L._("total_sps"), GUIPlus.NumericalToHumanity(engine.ScorePerSecond));
        DrawProperty(L._("score_per_tap"), GUIPlus.NumericalToHumanity(engine.ScorePerTap));
        DrawProperty(L._("cookie_taps"), GUIPlus.NumericalToHumanity(engine.TapsCounter));
        DrawProperty(L._("tapped_score"), GUIPlus.NumericalToHumanity(engine.TappedScore));
        // The cookie score is shown with ToString, while the other values go through
        // NumericalToHumanity or FormatNumbers.
        DrawProperty(L._("cookie_score"), engine.CookieScore.ToString());
        GUILayout.Space(paddingY);
        DrawShareStat();
        GUILayout.FlexibleSpace();
        var buttonSize = Mathf.Min(Screen.width * 0.1f, Screen.height * 0.1f);
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(string.Empty, "arrow_back", GUILayout.Height(buttonSize), GUILayout.Width(buttonSize)))
        {
            needShowStatistics = false;
        }
        // The leaderboard and achievements buttons are shown only when the services helper reports
        // that no connection is needed.
        if (!GPServicesHelper.Instance.IsNeedConnect())
        {
            GUILayout.Space(padding / 2);
            if (GUILayout.Button(L._("leaderboard"), GUILayout.Height(buttonSize), GUILayout.ExpandWidth(true)))
            {
                GPServicesHelper.Instance.ShowLeaderboards(string.Empty);
            }

            GUILayout.Space(padding / 2);
            if (GUILayout.Button(L._("show_achievements"), GUILayout.Height(buttonSize), GUILayout.ExpandWidth(true)))
            {
                GPServicesHelper.Instance.ShowAchievements();
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        // This changes the shared skin's custom style at index 10 on every pass, which affects
        // every later use of that style.
        GUI.skin.customStyles[10].padding = new RectOffset(padding * 2, padding * 2, paddingY, paddingY * 2);

        // блок ачивок
        float imageSize = Screen.height * 0.08f;
        var shareButtonSize = new GUILayoutOption[] { GUILayout.Width(imageSize), GUILayout.Height(imageSize) };
        GUILayout.BeginArea(new Rect(position.x + position.width / 2f, position.y, position.width / 2f, position.height), string.Empty, "achieve_scroll");
        GUILayout.BeginHorizontal();
        GUILayout.Label("<b>" + L._("achievements") + "</b>", centerTitle);
        GUILayout.FlexibleSpace();
        // Count of unlocked achievements against the total, drawn in the header.
        GUILayout.Label(string.Format("[{0}/{1}]", achive.Unlocked.Count, achive.MaxCount), centerTitle);
        GUILayout.EndHorizontal();
        GUILayout.Space(paddingY);
        scroll = GUILayout.BeginScrollView(scroll, false, true);
        foreach (int achieve in achive.Unlocked)
        {
            GUILayout.BeginHorizontal();
            var iconRect = GUILayoutUtility.GetAspectRect(1, GUILayout.Width(imageSize));
            if (AchievementIcons.ContainsKey(achieve))
            {
                GUI.DrawTexture(iconRect, AchievementIcons[achieve], ScaleMode.StretchToFill);
            }
            GUI.Label(iconRect, string.Empty, "icon_frame");
            GUILayout.Space(imageSize * 0.1f);
            GUILayout.BeginVertical();
            GUILayout.Label(L._("achieve_" + achieve));
            GUILayout.Label(L._("achieve_desc_" + achieve));
            GUILayout.EndVertical();
            // The share button is hidden for the achievement whose share row is open. Choosing
            // another achievement resets shareSlide, so the new row grows from zero.
            if (shareIndex != achieve && GUIPlus.Button(string.Empty, "share_button", shareButtonSize))
            {
                shareIndex = achieve;
                needShowShare = true;
                shareSlide = 0;
            }
            GUILayout.EndHorizontal();
            // The share row is only as tall as imageSize times shareSlide and brightens with it,
            // so it grows and fades in over about 0.2 s.
            if (shareIndex == achieve && shareSlide > 0)
            {
                GUI.color = new Color(shareSlide, shareSlide, shareSlide, 1f);
                float sharePadding = Screen.width * 0.01f;
                var rowSize = new GUILayoutOption[] { GUILayout.Width(imageSize), GUILayout.Height(imageSize * shareSlide) };
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                // Each share button closes the share row and opens the URL that Settings builds
                // from the localized achievement name and its index.
                if (GUIPlus.Button(string.Empty, "t_button", rowSize))
                {
                    needShowShare = false;
                    Application.OpenURL(Settings.Instance.AchieveTextTwitter(L._("achieve_" + achieve), achieve));
                }
                GUILayout.Space(sharePadding);
                if (GUIPlus.Button(string.Empty, "f_button", rowSize))
                {
                    needShowShare = false;
                    Application.OpenURL(Settings.Instance.AchieveTextFacebook(L._("achieve_" + achieve), achieve));
                }
                GUILayout.Space(sharePadding);
                if (GUIPlus.Button(string.Empty, "v_button", rowSize))
                {
                    needShowShare = false;
                    Application.OpenURL(Settings.Instance.AchieveTextVk(L._("achieve_" + achieve), achieve));
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUI.color = Color.white;
            }
        }
        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Статистика
    /// </summary>
    private void DrawShareStat()
    {
        float btnSize = Screen.height * 0.08f;
        float padding = Screen.width * 0.01f;
        // All three buttons share one text: the humanized total score followed by a localized
        // suffix.
        string shareTextTW = GUIPlus.NumericalToHumanity(engine.TotalScore) + L._("all_score_share");

        var row_Size = new GUILayoutOption[] { GUILayout.Width(btnSize), GUILayout.Height(btnSize) };

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUIPlus.Button(string.Empty, "t_button", row_Size))
        {
            // needShowShare is cleared only to match the achievement share row; this row has no
            // slide of its own.
            needShowShare = false;
            Application.OpenURL(Settings.Instance.ShareStatsTwitter(shareTextTW));
        }
        GUILayout.Space(padding);
        if (GUIPlus.Button(string.Empty, "f_button", row_Size))
        {
            needShowShare = false;
            Application.OpenURL(Settings.Instance.ShareStatsFacebook(shareTextTW));
        }
        GUILayout.Space(padding);
        if (GUIPlus.Button(string.Empty, "v_button", row_Size))
        {
            needShowShare = false;
            Application.OpenURL(Settings.Instance.ShareStatsVk(shareTextTW));
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    #endregion
    #region [-- item info --]

    /// <summary>
    /// Правая панелька с предметами
    /// </summary>
    private void DrawItemInfo(Rect position)
    {
        // Same slide-in as the market: the visible width grows from the right edge as slideInfo
        // goes from 0 to 1.
        Rect slidePosition = new Rect(position.x + position.width * (1f - slideInfo), position.y, position.width * slideInfo, position.height);
        GUILayout.BeginArea(slidePosition);
        // Passing GUIStyle.none hides the horizontal scrollbar; the drag handler moves
        // scrollItemInfo as well.
        scrollItemInfo = GUILayout.BeginScrollView(scrollItemInfo, false, true, GUIStyle.none, GUI.skin.verticalScrollbar, GUILayout.Width(position.width));
        GUILayout.BeginVertical();
        GUILayout.Label(L._("building_" + showInfo.Id));
        GUILayout.Label(L._("building_desc_" + showInfo.Id));

        // The value column is narrowed by 16 pixels in every row of this panel.
        DrawProperty(L._("base_sps"), GUIPlus.NumericalToHumanity(showInfo.ScorePerSecondBase), position.width - 16);
        // Totals for cost, earnings and current output are shown only once at least one of the
        // building is owned.
        if (showInfo.Count > 0)
        {
            DrawProperty(L._("total_cost"), GUIPlus.NumericalToHumanity(showInfo.TotalCost), position.width - 16);
            DrawProperty(L._("total_earned"), GUIPlus.NumericalToHumanity(showInfo.TotalEarned), position.width - 16);
            DrawProperty(L._("item_sps"), GUIPlus.NumericalToHumanity(showInfo.CurrentSPS), position.width - 16);
        }

        foreach (var currUpgrade in showInfo.Upgrades)
        {
            DrawUpgrade(currUpgrade);
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.EndScrollView();
        // куда же без закрыть
        if (GUIPlus.Button(L._("close"), GUILayout.Height(buttonHeight), GUILayout.Width(position.width)))
        {
            needShowInfo = false;
        }
        GUILayout.EndArea();
    }

    /// <summary>
    /// Отображение апгрейдов
    /// </summary>
    /// <param name="up"></param>
    private void DrawUpgrade(Upgrade up)
    {
        // A local buttonHeight with the same 10% of screen height hides the field of that name
        // inside this method.
        float buttonHeight = Screen.height * 0.10f;
        GUILayout.BeginHorizontal("box", GUILayout.Height(buttonHeight));
        var spriteRect = GUILayoutUtility.GetAspectRect(1, GUILayout.Width(buttonHeight * 1.1f));
        GUI.DrawTexture(spriteRect, UpgradeIcons[up.Id], ScaleMode.StretchToFill);
        GUI.Label(spriteRect, string.Empty, "icon_frame");
        GUILayout.Space(buttonHeight * 0.05f);

        GUILayout.BeginVertical();
        GUILayout.Label(L._("upgrade_name_" + up.Id));
        GUILayout.BeginHorizontal();
        // Opened upgrades show their price, in red when it is more than the current score.
        if (up.Status == UpgradeStatus.Opened)
        {
            GUILayout.Space(Screen.width * 0.01f);
            GUI.DrawTexture(GUILayoutUtility.GetRect(new GUIContent("a"), "label", GUILayout.Width(Screen.width * 0.02F)), itemImageSmall, ScaleMode.ScaleToFit);
            if (up.Price > engine.Score)
            {
                GUI.color = new Color(1, 0.1f, 0.1f, 1f);
            }
            // FormatNumbers keeps every digit up to 1e15 and humanizes larger prices.
            GUILayout.Label(" " + FormatNumbers(up.Price, 1e15));
            GUI.color = Color.white;
        }
        GUILayout.EndHorizontal();
        GUILayout.Label(L._("upgrade_desc_" + up.Id));
        var style = new GUIStyle("label");
        style.wordWrap = false;
        style.stretchWidth = false;
        // Requirements are listed for any upgrade not yet purchased; the header is red unless the
        // upgrade is already Opened.
        if (up.Status != UpgradeStatus.Purchased)
        {
            GUILayout.BeginHorizontal();
            if (up.Status != UpgradeStatus.Opened)
            {
                style.normal.textColor = new Color(1, 0.1f, 0.1f, 1f);
            }
            GUILayout.Label(L._("requ") + ":", style);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            // Rows of requirement labels wrap once their summed width would pass 40% of the screen
            // width minus the row height; the count starts at the icon width so the first row
            // wraps earlier.
            float newLineAfter = buttonHeight; // чтобы не вырезать
            // ульты
            if (engine.IsReleaseUpgrade(up))
            {
                var requUpg = engine.GetUltimateByBuildingId(up.ApplyToBuildingId);
                if (requUpg.Status != UpgradeStatus.Purchased)
                {
                    style.normal.textColor = new Color(1, 0.1f, 0.1f, 1f);
                }
                else
                {
                    style.normal.textColor = Color.white;
                }
                GUILayout.Label(L._("upgrade_name_" + requUpg.Id) + ".", style);
            }
            else
            {
                for (int i = 0; i < up.Terms.Count; i++)
                {
                    var pair = up.Terms[i];
                    style.normal.textColor = Color.white;
                    // Each term pairs a building index with a required count, and the term is red
                    // while fewer of that building are owned.
                    if (engine.Buildings[pair.Key].Count < (ulong)pair.Value)
                    {
                        style.normal.textColor = new Color(1, 0.1f, 0.1f, 1f);
                    }
                    var splitter = string.Empty;
                    // Terms are separated by commas, the last ends with a full stop, and every
                    // term but the first starts with a space.
                    if (i == up.Terms.Count - 1)
                    {
                        splitter += ".";
                    }
                    else
                    {
                        splitter += ",";
                    }
                    string label = (i != 0 ? " " : string.Empty) + L._("building_" + pair.Key) + " " + pair.Value.ToString() + splitter;
                    newLineAfter += style.CalcSize(new GUIContent(label)).x;
                    // When the width passes the limit the row is closed and a new one opened, so
                    // the label that crossed the limit starts the new row.
                    if (newLineAfter > Screen.width * 0.4f - buttonHeight)
                    {
                        newLineAfter = 0;
                        GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                    }
                    GUILayout.Label(label, style);
                }
            }
            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();

        if (up.Status == UpgradeStatus.Opened)
        {
            // The buy button is enabled only when the score covers the price, and GUI.enabled is
            // set back afterwards so the rest of the GUI stays usable.
            GUI.enabled = up.Price <= engine.Score;
            if (GUILayout.Button(string.Empty, "buy_upgrade", GUILayout.Height(buttonHeight), GUILayout.Width(buttonHeight)))
            {
                SoundManager.Instance.Play("cash");
                engine.BuyUpgrade(up);
            }
            GUI.enabled = true;
        }

        if (up.Status == UpgradeStatus.Purchased)
        {
            // Purchased upgrades show a ready mark in the button's place instead.
            GUILayout.Label(string.Empty, "ready_upgrade", GUILayout.Height(buttonHeight), GUILayout.Width(buttonHeight));
        }

        GUILayout.EndHorizontal();
    }
    #endregion
    /// <summary>
    /// отображение группы статистики
    /// </summary>
    /// <param name="name">статистика</param>
    /// <param name="val">значение</param>
    private void DrawProperty(string name, string val, float width = 0)
    {
        // A width of 0 means half the screen; the label and value columns each get half of the
        // width.
        if (width == 0)
        {
            width = Screen.width * 0.5f;
        }
        float half = width / 2f;
        GUILayout.BeginHorizontal();
        GUILayout.Label(name, GUILayout.Width(half));
        GUILayout.Label(val, GUILayout.Width(half));
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// отображение правой части (с объектами)
    /// </summary>
    private void RightPanel(Rect position)
    {
        // The group narrows by both slide amounts while the inner area keeps the full width, so
        // the building rows are clipped from the right as a panel slides in.
        GUI.BeginGroup(new Rect(
            position.x,
            position.y,
            position.width * (1f - slideInfo - marketSlide),
            position.height));

        GUILayout.BeginArea(new Rect(0f, 0f, position.width, position.height));
        GUILayout.BeginVertical();
        // One DrawItem call per building, drawn in the engine's list order.
        foreach (var item in engine.Buildings)
        {
            DrawItem(item, position);
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();
        GUI.EndGroup();
    }

    /// <summary>
    /// Отображение левой части (печенье и настройки)
    /// </summary>
    private void LeftPanel()
    {
        GUILayout.BeginVertical();
        var newStyle = new GUIStyle();
        int paddingX = (int)(Screen.height * 0.02f);
        newStyle.padding = new RectOffset(paddingX, paddingX, 0, 0);
        GUILayout.BeginHorizontal(newStyle);
        // This button loads the menu scene directly; progress is saved by OnDestroy when the scene
        // unloads.
        if (GUIPlus.Button(L._("main_menu"), "menu_button.H1", GUILayout.Height(buttonHeight)))
        {
            Application.LoadLevel("mainMenu");
        }
        GUILayout.Space(paddingX);
        if (GUIPlus.Button(L._("statistics"), "menu_button.H1", GUILayout.Height(buttonHeight)))
        {
            needShowStatistics = true;
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(Screen.height * 0.05f);
        var centerTitle = new GUIStyle("Score.H1");
        centerTitle.wordWrap = true;
        // The score keeps all digits up to 1e21 before it is humanized.
        GUILayout.Label(FormatNumbers(engine.Score, 1e21), "Score.H1");
        if (engine.ScorePerSecond > 0)
        {
            GUILayout.Label(L._("total_sps") + ": " + FormatNumbers(engine.ScorePerSecond, 1e21), centerTitle);
        }
        float size = Mathf.Min(Screen.width * 0.3f, Screen.height * 0.5f);
        GUILayout.BeginHorizontal(GUILayout.Width(Screen.width * 0.5f));
        GUILayout.FlexibleSpace();
        // Each tap on the cookie calls engine.Tap; the premium style is used while premium time is
        // active, and the remaining premium time is drawn over the cookie.
        if (GUILayout.Button(string.Empty, 
            (engine.IsPremiumActive ? "item_button_prem" : "item_button"), 
            GUILayout.Height(size), GUILayout.Width(size)))
        {
            engine.Tap();
            SoundManager.Instance.Play("tap");
        }
        GUIPlus.GUILabel(GUILayoutUtility.GetLastRect(), engine.PremiumElapsed, "center.H1");
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        Rect ultimatePosition = new Rect();
        // Icons for active ultimates share half the screen width. For example, a width of 1280, 10
        // buildings and paddingX 14 give (640 - 140) / 10 = 50 pixels per icon.
        float ultSize = (Screen.width / 2 - engine.Buildings.Count * paddingX) / engine.Buildings.Count;
        GUILayout.BeginArea(new Rect(paddingX, Screen.height - ultSize - paddingX - Screen.height * 0.135f - bannerPadding, Screen.width * 0.5f, ultSize));
        GUILayout.BeginHorizontal();
        foreach (var building in engine.Buildings)
        {
            if (engine.IsUltimateActive(building))
            {
                var iconRect = GUILayoutUtility.GetAspectRect(1, GUILayout.Width(ultSize));
                GUI.DrawTexture(iconRect, UpgradeIcons[engine.GetUltimateByBuildingId(building.Id).Id], ScaleMode.StretchToFill);
                GUI.Label(iconRect, string.Empty, "icon_frame");
                // Only building 0's ultimate gets a countdown label. Its position is taken in
                // screen coordinates, since the label is drawn after this area has ended.
                if (building.Id == 0)
                {
                    Vector2 screenPoint = GUIUtility.GUIToScreenPoint(new Vector2(iconRect.x - iconRect.width / 2f, iconRect.y - iconRect.height * 0.7f));
                    ultimatePosition = new Rect(screenPoint.x, screenPoint.y, iconRect.width * 2f, iconRect.height);
                }
                GUILayout.Space(paddingX);
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
        // The label is drawn only while that ultimate is active, so the empty rectangle it starts
        // with is never used.
        if (engine.IsUltimateActive(0))
        {
            GUI.Label(ultimatePosition, engine.Ultimate0Elapsed, "center.H5");
        }
    }

    /// <summary>
    /// Values up to maxValue keep every digit with dots as group separators, so 1234567 becomes
    /// "1.234.567"; anything larger goes to NumericalToHumanity.
    /// </summary>
    private string FormatNumbers(double value, double maxValue = 1e16)
    {
        if (value > maxValue)
        {
            return GUIPlus.NumericalToHumanity(value);
        }
        else
        {
            return value.ToString("#,0", nfi);
        }
    }

    /// <summary>
    /// Рисовалка объектов
    /// </summary>
    /// <param name="item"></param>
    void DrawItem(BuildingClass item, Rect panelPosition)
    {
        // At the count cap the price is hidden and the row cannot be bought, and enough is forced
        // to true so the row is not tinted.
        bool limit = item.Count == Engine.MAX_BUILDING_COUNT;
        bool enough = engine.Score >= item.CurrentPrice || limit;
        float spacing = panelPosition.height * 0.01f;
        // Every building row gets the same height, the panel height less one spacing per row,
        // divided by the row count.
        float h = (panelPosition.height - engine.Buildings.Count * spacing) / engine.Buildings.Count;

        // draw bg
        GUI.BeginGroup(item.Position);
        GUI.color = new Color(0.6f, 0.6f, 0.6f, 0.7f);
        // The background is scaled to the row height, keeps its aspect ratio and is centred across
        // the row.
        float bgWidth = h * BuildingBg[item.Id].width / BuildingBg[item.Id].height;
        GUI.DrawTexture(new Rect(item.Position.width / 2f - bgWidth / 2f, 0, bgWidth, h), BuildingBg[item.Id], ScaleMode.ScaleToFit);
        GUI.EndGroup();

        // draw junk items
        float junkPieces = 16;
        // Buildings 4, 5 and 8 split their junk strip into 8 pieces instead of 16, so each piece
        // is twice as wide.
        if (new int[] {4, 5, 8}.Contains(item.Id)) junkPieces = 8;

        // The strip is scaled to the row height, and one piece is its scaled width divided by the
        // piece count.
        float junkScale = h / BuildingJunk[item.Id].height;
        float junkSize = junkScale * BuildingJunk[item.Id].width / junkPieces;
        int maxPieces = Mathf.RoundToInt(item.Position.width / junkSize);
        // Junk fills in step by step up to 100 of a building; for example 50 buildings with
        // maxPieces = 20 shows 10 pieces.
        int count = (int)(Mathf.Clamp01(item.Count / 100f) * maxPieces);

        // The group is only as wide as the visible pieces, so the full strip drawn inside it is
        // cut off after count pieces.
        GUI.BeginGroup(new Rect(item.Position.x, item.Position.y, junkSize * count, h));
        GUI.DrawTexture(new Rect(0, 0, BuildingJunk[item.Id].width * junkScale, h), BuildingJunk[item.Id], ScaleMode.StretchToFill);
        GUI.EndGroup();
        GUI.color = Color.white;

        GUILayout.BeginHorizontal(GUILayout.Height(h));
        var iconRect = GUILayoutUtility.GetAspectRect(1, GUILayout.Width(h));
        GUI.DrawTexture(iconRect, BuildingIcons[item.Id], ScaleMode.StretchToFill);
        GUI.Label(iconRect, string.Empty, "icon_frame");
        var textStyle = new GUIStyle();
        int textPadding = (int)(h * 0.1f);
        textStyle.padding = new RectOffset(textPadding, textPadding, 0, 0);
        // The count column is as wide as five zeros in the label style, so counts line up from row
        // to row.
        var width = GUI.skin.label.CalcSize(new GUIContent("00000")).x;
        GUILayout.BeginVertical(textStyle);
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUIPlus.Label(L._(item.Name));
        if (item.Count > 0)
        {
            GUIPlus.Label(item.Count.ToString(), GUILayout.Width(width));
        }
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        // Below the count cap the row shows the price, in red when the score is too low; prices up
        // to 1e12 keep all their digits.
        if (!limit)
        {
            GUI.DrawTexture(GUILayoutUtility.GetRect(new GUIContent("a"), "label", GUILayout.Width(h * 0.5f)), itemImageSmall, ScaleMode.ScaleToFit);
            if (!enough)
            {
                GUI.color = new Color(1, 0.3f, 0.3f, 1f);
            }
            GUILayout.Space(panelPosition.width * 0.004f);
            GUIPlus.Label(FormatNumbers(item.CurrentPrice, 1e12));
            GUI.color = Color.white;
        }
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        // capture position
        if (Event.current.type == EventType.Repaint)
        {
            
            item.Position = GUILayoutUtility.GetLastRect();
        }
        // click
        if (enough && !limit && GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none))
        {
            SoundManager.Instance.Play("cash");
            engine.BuyItem(item);
        }
        var infoStyle = new GUIStyle("info_button");
        if (GUIPlus.Button(string.Empty, infoStyle, GUILayout.Height(h), GUILayout.Width(h)))
        {
            // Opening info changes only the flag; Update then slides the panel in, and OnGUI hides
            // it while the market is open.
            showInfo = item;
            needShowInfo = true;
        }
        var arrowRect = GUILayoutUtility.GetLastRect();
        // The arrow pulses green when an upgrade is available. a = 1 - Clamp01(sin(5t)) stays 1
        // (white) for the half of each 1.26 s cycle in which the sine is negative.
        if (item.IsHaveUpgrade)
        {
            // draw arrow pretty
            float a = 1f - Mathf.Clamp01(Mathf.Sin(Time.timeSinceLevelLoad * 5f)); // Если что то в магазине есть, подсвечиваем!
            GUI.color = new Color(a, 1f, a, 1f);
        }
        GUI.Label(arrowRect, string.Empty, "arrow");
        GUI.color = Color.white;
        GUILayout.EndHorizontal();
        GUILayout.Space(spacing);
    }

    #endregion
    #region [-- on Pause --]

    /// <summary>
    /// save game
    /// </summary>
    /// <param name="pauseStatus"></param>
    void OnApplicationPause(bool pauseStatus)
    {
        // Progress is saved only when the app goes into pause, not when it resumes.
        if (pauseStatus)
        {
            engine.Save();
            // The three leaderboard values are cast to int before they are reported.
            GPServicesHelper.Instance.ReportScore("LEADERBOARD_TAPS_ID", (int)engine.TapsCounter);
            GPServicesHelper.Instance.ReportScore("LEADERBOARD_BUILDINGS_ID", (int)engine.BuildingsSumm);
            GPServicesHelper.Instance.ReportScore("LEADERBOARD_COOKIE_SCORE_ID", (int)engine.CookieScore);
        }
    }

    #endregion
}
