/// <summary>
/// Main-menu UI that, on Initialize, looks up each of its screens and overlays from the screen
/// manager and caches them behind read-only properties. It then clears the header, shows the footer
/// and opens the configured initial screen. Every property returns null until Initialize has run.
/// The unload, enable and disable overrides only call the base class.
/// </summary>
public class MainUI : BaseUI {

    public SoundClip uiMusic;

    private HomeScreen _home;
    public HomeScreen home { get { return this._home; } }

    private ChapterSelectScreen _chapterSelect;
    public ChapterSelectScreen chapterSelect { get { return this._chapterSelect; } }

    private LevelSelectScreen _levelSelect;
    public LevelSelectScreen levelSelect { get { return this._levelSelect; } }

    private EmptyScreen _empty;
    public EmptyScreen empty { get { return this._empty; } }

    private NewsOverlay _news;
    public NewsOverlay news { get { return this._news; } }

    private RewardsScreen _rewards;
    public RewardsScreen rewards { get { return this._rewards; } }

    private SullyRewardChestScreen _sullyRewards;
    public SullyRewardChestScreen sullyRewards { get { return this._sullyRewards; } }

    /// <summary>
    /// This is fetched with the same screen type as rewards, so both properties return whatever the
    /// screen manager gives for RewardsScreen.
    /// </summary>
    private RewardsScreen _rewardsOverlay;
    public RewardsScreen rewardsOverlay { get { return this._rewardsOverlay; } }

    private MomentsScreen _moments;
    public MomentsScreen moments { get { return this._moments; } }

    private Uncharted4RewardsScreen _uncharted4Rewards;
    public Uncharted4RewardsScreen uncharted4Rewards { get { return this._uncharted4Rewards; } }

    private PushConfirmationOverlay _pushConfirmationOverlay;
    public PushConfirmationOverlay pushConfirmationOverlay { get { return this._pushConfirmationOverlay; } }

    private StoreUpgradeScreen _storeUpgradeScreen;

    /// <summary>
    /// This is exposed publicly under the name prizeOverlay.
    /// </summary>
    private ChapterArtifactOverlay _artifactOverlay;
    public StoreUpgradeScreen storeUpgradeScreen { get { return this._storeUpgradeScreen; } }

    public ChapterArtifactOverlay prizeOverlay { get { return this._artifactOverlay; } }

    public override void UnloadAssets () {
        base.UnloadAssets ();
    }

    public override void EnableUI () {
        base.EnableUI ();
    }

    public override void DisableUI () {
        base.DisableUI ();
    }

    public void ShowStore () {
    }

    protected override void Initialize () {
        base.Initialize ();

        // Each lookup is keyed by type alone; whatever GetScreen returns for a type, including
        // null, is what the matching property returns afterwards.
        this._home = this.screenManager.GetScreen<HomeScreen> ();
        this._chapterSelect = this.screenManager.GetScreen<ChapterSelectScreen> ();
        this._levelSelect = this.screenManager.GetScreen<LevelSelectScreen> ();
        this._empty = this.screenManager.GetScreen<EmptyScreen> ();
        this._news = this.screenManager.GetScreen<NewsOverlay> ();
        this._rewards = this.screenManager.GetScreen<RewardsScreen> ();
        this._sullyRewards = this.screenManager.GetScreen<SullyRewardChestScreen> ();
        this._rewardsOverlay = this.screenManager.GetScreen<RewardsScreen> ();
        this._moments = this.screenManager.GetScreen<MomentsScreen> ();
        this._uncharted4Rewards = this.screenManager.GetScreen<Uncharted4RewardsScreen> ();
        this._pushConfirmationOverlay = this.screenManager.GetScreen<PushConfirmationOverlay> ();
        this._storeUpgradeScreen = this.screenManager.GetScreen<StoreUpgradeScreen> ();
        this._artifactOverlay = this.screenManager.GetScreen<ChapterArtifactOverlay> ();

        // The header and footer are put into this state before the first screen is shown, so that
        // screen's show logic runs after them.
        ApplicationManager.instance.ui.header.SetHeader (HeaderType.None, false, false);
        ApplicationManager.instance.ui.footer.SetVisible (true);

        // This is shown last, after every cache field is filled, so the initial screen can reach
        // the other screens through these properties while it shows.
        this.screenManager.Show (ApplicationGlobals.initialMainScreen);
    }
}
