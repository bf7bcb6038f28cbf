/// <summary>
/// The persistent Application-scene UI: header, footer, loaders and the overlays every scene can
/// open. Screens are cached once from the screen manager; the properties are null before
/// Initialize runs.
/// </summary>
public class ApplicationUI : BaseUI
{
	/// <summary>
	/// Each field is written only by Initialize below, from a lookup by screen type, and is never
	/// reassigned afterwards.
	/// </summary>
	private HeaderScreen _header;
	private FooterScreen _footer;
	private MainMenuOverlay _mainMenu;
	private SceneLoaderOverlay _sceneLoader;
	private LoaderOverlay _loader;
	private InitialLoaderOverlay _initialLoader;
	private ProcessingPurchaseOverlay _processingPurchaseOverlay;
	private OrbStoreOverlay _orbStore;
	private LeaveAppOverlay _leave;
	private CreditsOverlay _credits;
	private LegalOverlay _legal;
	private FAQOverlay _faq;
	private PuzzleHelpOverlay _puzzleHelp;
	private DialogueOverlay _dialogue;

	/// <summary>
	/// These are getters only, so callers share the one cached screen of each type and cannot
	/// replace it from outside.
	/// </summary>
	public HeaderScreen header { get { return _header; } }
	public FooterScreen footer { get { return _footer; } }
	public MainMenuOverlay mainMenu { get { return _mainMenu; } }
	public SceneLoaderOverlay sceneLoader { get { return _sceneLoader; } }
	public LoaderOverlay loader { get { return _loader; } }
	public InitialLoaderOverlay initialLoader { get { return _initialLoader; } }
	public ProcessingPurchaseOverlay processingPurchaseOverlay { get { return _processingPurchaseOverlay; } }
	public OrbStoreOverlay orbStore { get { return _orbStore; } }
	public LeaveAppOverlay leave { get { return _leave; } }
	public CreditsOverlay credits { get { return _credits; } }
	public LegalOverlay legal { get { return _legal; } }
	public FAQOverlay faq { get { return _faq; } }
	public PuzzleHelpOverlay puzzleHelp { get { return _puzzleHelp; } }
	public DialogueOverlay dialogue { get { return _dialogue; } }

	/// <summary>
	/// Runs from Start; ApplicationManager first reads these a frame later, from its boot coroutine.
	/// </summary>
	protected override void Initialize()
	{
		// The base setup runs first. Every lookup below then goes through screenManager.
		base.Initialize();

		// There is one lookup per screen type, and each field caches whatever screenManager
		// returns for that type. Adding an overlay means adding a field, a property and a line
		// here.
		_header = screenManager.GetScreen<HeaderScreen>();
		_footer = screenManager.GetScreen<FooterScreen>();
		_mainMenu = screenManager.GetScreen<MainMenuOverlay>();
		_sceneLoader = screenManager.GetScreen<SceneLoaderOverlay>();
		_loader = screenManager.GetScreen<LoaderOverlay>();
		_initialLoader = screenManager.GetScreen<InitialLoaderOverlay>();
		_processingPurchaseOverlay = screenManager.GetScreen<ProcessingPurchaseOverlay>();
		_orbStore = screenManager.GetScreen<OrbStoreOverlay>();
		_leave = screenManager.GetScreen<LeaveAppOverlay>();
		_credits = screenManager.GetScreen<CreditsOverlay>();
		_legal = screenManager.GetScreen<LegalOverlay>();
		_faq = screenManager.GetScreen<FAQOverlay>();
		_puzzleHelp = screenManager.GetScreen<PuzzleHelpOverlay>();
		// Dialogue is looked up last. Nothing here checks the results, so a type the manager lacks
		// leaves its field holding whatever GetScreen returned.
		_dialogue = screenManager.GetScreen<DialogueOverlay>();
	}
}
