/*
 * Loads a keyframed scenario and plays it back as a Unity scene graph. Start picks a scenario home
 * directory for the platform and reads the list of scenario names. Choosing a name in the GUI
 * calls OpenScenario, which loads the scenario from disk at once or, in the web player, through a
 * download coroutine, then InitialiseScenario builds one GameObject per active node and attaches
 * particles and viewpoints. setCurrentTime turns a time into a keyframe index plus centiseconds;
 * Update advances it and updateModel interpolates keyframe values into transforms. Node methods
 * share the scratch fields m_nr1, m_nr2, m_rot and m_x/m_y/m_z, so they must run one at a time.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Text;

public class ScenarioControlScript : MonoBehaviour {

    /// <summary>
    /// Values of m_runningmode. Update returns at once in MODE_STOPPED, advances time only in
    /// MODE_RUNNING, and in MODE_PAUSED only clears m_sumelapsed so a later resume starts counting
    /// from zero again.
    /// </summary>
    private const int MODE_STOPPED = 0;
    private const int MODE_PAUSED = 1;
    private const int MODE_RUNNING = 2;

    /// <summary>
    /// Integer node-type codes held in m_intnodetypes and switched on by updateNode.
    /// populateIntNodetypes produces them from exact, case-sensitive type strings; it has no string
    /// for some of these codes, and updateNode has no case for some, so such nodes are not moved by
    /// updateModel.
    /// </summary>
    public const int NODE_ROOT = 0;
    public const int NODE_T_UTM_RY_HEADING = 1;
    public const int NODE_T_UTM_SMOKE = 2;
    public const int NODE_S_SMOKE = 3;
    public const int NODE_T_RY_HEADING = 4;
    public const int NODE_RY_HEADING = 5;
    public const int NODE_RZ = 6;
    public const int NODE_RX_S = 7;
    public const int NODE_RZ_S = 8;
    public const int NODE_MODEL = 9;
    public const int NODE_SYSTEM_MODEL = 10;
    public const int NODE_T_RZ = 11;
    public const int NODE_T = 12;
    public const int NODE_T_S = 13;
    public const int NODE_TX = 14;
    public const int NODE_TY = 15;
    public const int NODE_TZ = 16;
    public const int NODE_T_RY = 17;
    public const int NODE_T_RY_CLOCKWISE = 18;
    public const int NODE_RY = 19;
    public const int NODE_RX = 20;
    public const int NODE_S = 21;
    public const int NODE_SX = 22;
    public const int NODE_SY = 23;
    public const int NODE_SZ = 24;
    public const int NODE_RX_U3D_REVERSE = 25;
    public const int NODE_T_RY_U3D_REVERSE = 26;
    public const int NODE_T_RX = 27;

    /// <summary>
    /// Values of m_controlpanelpos, which changeControlPanelState flips and which chooses the
    /// layout of the manual train panel in OnGUI: a narrow column on the right, or one row centred
    /// along the bottom.
    /// </summary>
    public const int PANEL_BOTTOM = 0;
    public const int PANEL_RIGHT = 1;

    /// <summary>
    /// changeGUIState steps m_guistate through the literal values 0 to 3, which match these
    /// constants: 0 shows nothing, 1 the minimal strip, 2 the top panel, 3 the top and side panels.
    /// </summary>
    public const int GUI_SHOW_NONE = 0;
    public const int GUI_SHOW_MINIMAL = 1;
    public const int GUI_SHOW_TOP = 2;
    public const int GUI_SHOW_ALL = 3;

    public enum Actiontype {
        ACTION_ROTATION_Y_CLOCKWISE,
        ACTION_ROTATION_Y_ANTICLOCKWISE,
        ACTION_ROTATION_X,
        ACTION_ROTATION_Y_HEADING,
        ACTION_ROTATION_SIDEWHEEL,
        ACTION_ROTATION_Z_ANTICLOCKWISE,
        ACTION_TRANSLATION_RECOIL,
        ACTION_TRANSLATION,
        ACTION_TRANSLATION_FIXED_Y_HEADING,
        ACTION_TRANSLATION_SAWTOOTH_TX,
        ACTION_SAWTOOTH_RELEASE_T_UTM
    }

    /// <summary>
    /// When true, the web player and standalone builds read scenarios from the same fixed absolute
    /// folder the editor uses, instead of a relative folder or one under the working directory.
    /// </summary>
    private bool m_isdeveloping = false;

    public string m_version;

    /// <summary>
    /// Prefix for every scenario path. It must end with a slash, because OpenScenario appends the
    /// scenario name and another slash, and Start appends the list file name directly.
    /// </summary>
    string m_scenariohomedirectory = string.Empty;
    private bool m_fileLoaded = false;
    /// <summary>
    /// Set by InitialiseScenario. Most methods below read it without a null check, so they may only
    /// run once a scenario has loaded; Update guards with m_fileLoaded and OnGUI with null checks.
    /// </summary>
    private Scenario m_scenario = null;
    private string m_scenarioname = string.Empty;
    /// <summary>
    /// Starts at 0, MODE_STOPPED, so nothing advances until OnPlay is called from a Play button.
    /// </summary>
    private int m_runningmode;

    //KeyFrame value indices
    private bool m_isinitialisingModel = false;
    /// <summary>
    /// Static handle to the instance whose Start ran last, set near the start of Start.
    /// </summary>
    public static ScenarioControlScript m_controlscript = null;

    public GameObject m_sceneRoot;
    public GUISkin skinLeftJustifyButton;
    public Material sunny1Skybox;

    /// <summary>
    /// Local copies of KeyFrame's column indices; each KeyFrame stores a two-dimensional m_nodes
    /// array indexed by node number and one of these columns.
    /// </summary>
    private int TX = KeyFrame.TX;
    private int TY = KeyFrame.TY;
    private int TZ = KeyFrame.TZ;
    private int ROT = KeyFrame.ROT;
    private int SX = KeyFrame.SX;
    private int SY = KeyFrame.SY;
    private int SZ = KeyFrame.SZ;
    private int SPEED = KeyFrame.SPEED;
    private int HEADING = KeyFrame.HEADING;

    /// <summary>
    /// Milliseconds of real time summed while running, since the last Play or resume. Update
    /// converts the total, not the per-frame delta, into time steps from m_runbaseTime, so
    /// truncation does not accumulate from frame to frame.
    /// </summary>
    private long m_sumelapsed;
    /// <summary>
    /// Scales elapsed real time in Update; 1 plays at one time step per 10 ms tick.
    /// InitialiseSceneGraph resets it to 1 for each scenario.
    /// </summary>
    private double m_timemultiplier = 1;
    /// <summary>
    /// Copy of m_currentTime taken by OnPlay when running begins or resumes. Update computes the
    /// current time afresh as this base plus the elapsed steps, so a seek or step made while paused
    /// becomes the new base at the next Play.
    /// </summary>
    private DTime m_runbaseTime;

    /// <summary>
    /// Unit passed to TimeServer with the number of 10 ms ticks in Update, and with the step count
    /// when the time slider is dragged.
    /// </summary>
    private int m_timeStepUnit = TimeServer.TIU_SECOND;
    /// <summary>
    /// Unit by which doStep and doStepBack move the time one step; InitialiseScenario fixes it to
    /// seconds.
    /// </summary>
    private int m_debugtimeStepUnit = TimeServer.TIU_MINUTE;
    /// <summary>
    /// Indexed by node-record number. Entries for inactive nodes stay null, and a MODEL node holds
    /// its parent's GameObject because addSceneGraphNodes creates no object of its own for it.
    /// </summary>
    private GameObject[] m_p3Dnodes;

    /// <summary>
    /// One vector per node. Vector3 is a struct, so the node methods copy an entry into a local,
    /// set its fields and assign the copy to the transform; the entries in the array keep their
    /// initial zero values.
    /// </summary>
    private Vector3[] m_v3dnode_T;
    private Vector3[] m_v3dnode_S;
    /// <summary>
    /// One SGNode per active node, holding its id, type, parent and GameObject; addSceneGraphNodes
    /// appends each after its children, so the list is in post-order.
    /// </summary>
    private List<SGNode> m_sgnodes;

    /// <summary>
    /// Last speed and heading shown by the manual control panel, stored as the rounded integers
    /// that OnGUI displays.
    /// </summary>
    private int m_currentmanualspeed;
    private int m_currentmanualheading;
    /// <summary>
    /// The single thing the user steers, taken from the thing table or else the scenario's manual
    /// train; m_manualcontrolused records whether one was found.
    /// </summary>
    private Thing m_manuallycontrolledthing;
    private bool m_manualcontrolused = false;

    /// <summary>
    /// The camera of m_viewpoints[m_camptr]; the zoom, rotate and radius handlers act on it or on
    /// m_currentviewpoint and do nothing while these are null.
    /// </summary>
    private Camera m_currentcamera;
    private Viewpoint m_currentviewpoint;
    /// <summary>
    /// Field-of-view limits in degrees enforced by OnZoomCameraScroll.
    /// </summary>
    private float m_minFOV = 0.5f;
    private float m_maxFOV = 90.0f;
    private int m_camptr;

    /// <summary>
    /// m_showFog is the user toggle. m_canShowFog is set only when some keyframe's visibility is
    /// under m_fogDistanceThreshold, and the fog button does nothing while it is false. Example: a
    /// lowest visibility of 800 enables fog; 12000 does not.
    /// </summary>
    private bool m_showFog = true;
    private bool m_canShowFog;
    private double m_fogDistanceThreshold = 10000.0;
    private bool m_showSmoke = true;
    private bool m_showWake = true;
    private bool m_showShadow = true;
    /// <summary>
    /// When true, updateViewpoints returns at once, so each dynamic viewpoint keeps its heading
    /// relative to its thing and turns with it; when false it keeps a fixed world heading.
    /// </summary>
    private bool m_followHeading = true;
    private int m_controlpanelpos;

    /// <summary>
    /// Slider ranges for the manual controls. The throttle, rudder and reverser sliders run from 1
    /// to 2 × max + 1, that is 1 to 21, and OnGUI subtracts max + 1 to give −10 to 10; starting at
    /// 11 gives 0. The regulator slider runs from m_regulatormin, 0 by default, to 10, and the
    /// brake from m_brakemin to 10, starting full.
    /// </summary>
    private float m_throttlemax = 10f;
    private float m_throttleslidervalue = 11f;
    private float m_ruddermax = 10f;
    private float m_rudderslidervalue = 11f;
    private float m_regulator;
    private float m_regulatormax = 10f;
    private float m_regulatormin;
    private float m_regulatorslidervalue;
    private float m_reverser;
    private float m_reversermax = 10f;
    private float m_reverserslidervalue = 11f;
    private float m_brakemax = 10f;
    private float m_brakemin;
    private float m_brakeslidervalue = 10f;

    public GameObject[] m_test = new GameObject[5];
    /// <summary>
    /// Prefabs are set in the inspector. Start copies the dust-poof prefab and the horizontal and
    /// vertical fountain prefabs into UtilitiesParticles' static fields, which the particle
    /// factories use.
    /// </summary>
    public GameObject m_prefabDetailedSmoke_DustPoof;

    public GameObject m_prefabWaterFountain;
    public GameObject m_prefabWaterSurfaceSplash;

    public GameObject m_prefabWaterFountainHorizontal1;
    public GameObject m_prefabWaterFountainHorizontal2;
    public GameObject m_prefabWaterFountainHorizontal3;
    public GameObject m_prefabWaterFountainHorizontal4;
    public GameObject m_prefabWaterFountainHorizontal5;
    public GameObject m_prefabWaterFountainHorizontal6;
    public GameObject m_prefabWaterFountainHorizontal7;
    public GameObject m_prefabWaterFountainHorizontal8;
    public GameObject m_prefabWaterFountainHorizontal9;
    public GameObject m_prefabWaterFountainHorizontal10;
    public GameObject m_prefabWaterFountainHorizontal15;
    public GameObject m_prefabWaterFountainHorizontal16;
    public GameObject m_prefabWaterFountainHorizontal20;
    public GameObject m_prefabWaterFountainHorizontal25;
    public GameObject m_prefabWaterFountainHorizontal30;
    public GameObject m_prefabWaterFountainHorizontal35;
    public GameObject m_prefabWaterFountainHorizontal40;

    public GameObject m_prefabWaterFountainVertical0_01;
    public GameObject m_prefabWaterFountainVertical1;
    public GameObject m_prefabWaterFountainVertical2;
    public GameObject m_prefabWaterFountainVertical3;
    public GameObject m_prefabWaterFountainVertical4;
    public GameObject m_prefabWaterFountainVertical5;
    public GameObject m_prefabWaterFountainVertical6;
    public GameObject m_prefabWaterFountainVertical7;
    public GameObject m_prefabWaterFountainVertical8;
    public GameObject m_prefabWaterFountainVertical9;
    public GameObject m_prefabWaterFountainVertical10;
    public GameObject m_prefabWaterFountainVertical11;
    public GameObject m_prefabWaterFountainVertical12;

    public GameObject m_directionalLight1;

    /// <summary>
    /// Filled in the constructor and used only through Contains: m_shipTypes picks things that get
    /// wakes updated, m_funnelTypes lists things with funnels or chimneys, and m_dynamicTypes the
    /// things whose viewpoints can follow heading.
    /// </summary>
    private List<int> m_shipTypes;
    private List<int> m_funnelTypes;
    private List<int> m_dynamicTypes;

    public static string m_filepath;

    /// <summary>
    /// Shortcuts to the loaded scenario's node table and keyframes, set by InitialiseSceneGraph;
    /// every node method reads keyframes through m_keyframes.
    /// </summary>
    private NodeTable m_nodetable;
    private List<KeyFrame> m_keyframes;
    private string m_scenariodirectory;
    private int m_timeDisplayType;
    /// <summary>
    /// UTM bounds of the scenario area. node_t_utm_ry_heading subtracts the minimum values to turn
    /// UTM eastings and northings into terrain coordinates near the origin.
    /// </summary>
    private double m_minUTM_x;
    private double m_minUTM_y;
    private double m_maxUTM_x;
    private double m_maxUTM_y;
    /// <summary>
    /// Start and stop of the simulation, parsed from the scenario's time stamps; stepping, running
    /// and the slider are all clamped to this range.
    /// </summary>
    private DTime m_startTime;
    private DTime m_stopTime;
    public DTime m_currentTime;
    /// <summary>
    /// Index of the keyframe at or before the current time: whole seconds since the start times
    /// keyframes per second, truncated and kept at or above 0. Together with
    /// m_currentCentisecondsIntoKeyframe it is what all interpolation reads.
    /// </summary>
    public long m_currentkeyframe;
    public int m_currentCentisecondsIntoKeyframe;
    /// <summary>
    /// Resolution of the time slider, which runs from 0 to 2250. Example: 30 minutes into a
    /// 60-minute scenario maps to 1125.
    /// </summary>
    private int m_NTIMESLIDERSTEPS = 2250;
    private float m_timeslidervalue;
    /// <summary>
    /// Set by setCurrentTime after it moves the slider from code, so that sldTimeMouseDragged
    /// treats the next change as its own and does not seek.
    /// </summary>
    private bool m_skipSldTimeChanged;
    private string[] m_strnodetypes = new string[] { "ROOT", "T_UTM_RY_HEADING", "T_UTM_SMOKE", "S_SMOKE", "T_RY_HEADING", "RY_HEADING", "RZ", "RX_S", "RZ_S", "MODEL", "SYSTEM_MODEL", "T_RX", "T_RZ", "T", "T_S", "TX", "TY", "TZ", "T_RY", "T_RY_CLOCKWISE", "RY", "S", "SX", "SY", "SZ", "RX_U3D_REVERSE" };
    private Nodetype[] m_enumnodetypes;
    /// <summary>
    /// Parallel to the node records and filled by populateIntNodetypes; updateNode and the
    /// driven-node switch read it by node index.
    /// </summary>
    public int[] m_intnodetypes;
    private Actiontype[] m_enumactiontypes;
    /// <summary>
    /// m_currentnodeid is the node the node_* methods work on: updateModel sets it before each
    /// updateNode call, because those methods take no node parameter.
    /// </summary>
    private int m_currentnodeid;
    private NodeRecordNew m_currentnode;
    /// <summary>
    /// m_lastkeyframe and m_lastCentisecondsIntoKeyframe hold the time of the previous manual
    /// update so updateModel can compute the time step. m_nkf_prev is the keyframe at which smoke
    /// and wakes were last refreshed; it starts at 0, so they are first refreshed when the keyframe
    /// index first differs from 0.
    /// </summary>
    private long m_lastkeyframe;
    private int m_lastCentisecondsIntoKeyframe;
    private long m_nkf_prev;
    private int m_framecount;

    public Texture2D m_texturePlay;
    public Texture2D m_textureShowControls;
    public Texture2D m_texturePause;
    public Texture2D m_texturePrevious;
    public Texture2D m_textureNext;
    public Texture2D m_textureStop;
    public Texture2D m_textureShowSmoke;
    public Texture2D m_textureHideSmoke;
    public Texture2D m_textureShowWake;
    public Texture2D m_textureHideWake;
    public Texture2D m_textureShowShadow;
    public Texture2D m_textureHideShadow;

    /// <summary>
    /// True while the Play button is shown. The GUI flips it when Play or Pause is pressed, and
    /// doStep, Update, the slider and OnStop set it back when they pause or stop.
    /// </summary>
    private bool m_showPlay = true;
    private bool m_editingviewpointlistbox;
    private string m_strcurrenttime = "Current time: 4 pm";
    private string m_selectedviewpointlistname = "vp1";
    private List<Viewpoint> m_viewpoints = new List<Viewpoint>();
    private bool m_editingscenariolistbox;
    private List<string> m_scenarionames;
    private string m_selectedscenario = "Select a scenario";
    private Vector2 scrollViewVector = Vector2.zero;
    public bool m_showdebugwindow;
    private bool m_showhelp;
    public bool m_gui_show_top = true;
    public bool m_gui_show_side = true;
    public bool m_gui_show_minimal;
    /// <summary>
    /// 3 matches the defaults of the three show flags below it: top and side panels shown, minimal
    /// strip hidden.
    /// </summary>
    public int m_guistate = 3;
    /// <summary>
    /// Screen positions of the four train controls, indices 0 to 3, and of the panel-layout button,
    /// index 4, recomputed by OnGUI for each layout.
    /// </summary>
    private int[] m_cposx = new int[5];
    private int[] m_cposy = new int[5];
    /// <summary>
    /// Minimum seconds between viewpoint changes while N or B is held, enforced with m_timestamp in
    /// OnGUI.
    /// </summary>
    private float m_viewpointChangeRate = 0.3f;
    private string m_filetext = "[none]";

    /// <summary>
    /// m_apptype is set in Start from the Application flags; the debug print methods read it to
    /// skip file output in the web player and console output outside the editor. m_backgroundColor
    /// is used as the fog colour.
    /// </summary>
    public static int APPTYPE_WEBPLAYER = 2;
    public static int APPTYPE_STANDALONE = 1;
    public static int APPTYPE_EDITOR = 0;
    public static int m_apptype = APPTYPE_EDITOR;
    public static Color m_backgroundColor = new Color(0.8f, 0.8f, 0.8f);


    /// <summary>
    /// Unity creates MonoBehaviours itself; building the type lists here means they exist before
    /// Start or any scenario code reads them.
    /// </summary>
    public ScenarioControlScript()
    {
        m_shipTypes = new List<int>();
        m_shipTypes.Add(Utilities.ORIGINAL_ITYPE_SIDEWHEELER);
        m_shipTypes.Add(Utilities.ORIGINAL_ITYPE_SAILSHIP);
        m_shipTypes.Add(Utilities.ORIGINAL_ITYPE_STERNWHEELER);
        m_funnelTypes = new List<int>();
        m_funnelTypes.Add(Utilities.ORIGINAL_ITYPE_SIDEWHEELER);
        m_funnelTypes.Add(Utilities.ORIGINAL_ITYPE_LOCOMOTIVE);
        m_funnelTypes.Add(Utilities.ORIGINAL_ITYPE_STERNWHEELER);
        m_dynamicTypes = new List<int>();
        //order important for updateViewpoints
        m_dynamicTypes.Add(Utilities.ORIGINAL_ITYPE_SIDEWHEELER);
        m_dynamicTypes.Add(Utilities.ORIGINAL_ITYPE_STERNWHEELER);
        m_dynamicTypes.Add(Utilities.ORIGINAL_ITYPE_SAILSHIP);
        m_dynamicTypes.Add(Utilities.ORIGINAL_ITYPE_LOCOMOTIVE);
    }

    /// <summary>
    /// Start is a coroutine so the web player can yield while the scenario list downloads. It
    /// chooses the home directory for editor, web player or standalone, then reads
    /// scenarionames.txt, trims each line and appends it after a placeholder entry, so index 0 of
    /// the list always shows the prompt text.
    /// </summary>
    private IEnumerator Start()
    {
        // These prefab copies must happen before any scenario opens, because attachSmokeToThings
        // and attachWakeToThings create particles from the static fields.
        UtilitiesParticles.m_prefabDetailedSmoke_DustPoof =  m_prefabDetailedSmoke_DustPoof;

        UtilitiesParticles.m_prefabWaterFountainHorizontal1 = m_prefabWaterFountainHorizontal1;
        UtilitiesParticles.m_prefabWaterFountainHorizontal2 = m_prefabWaterFountainHorizontal2;
        UtilitiesParticles.m_prefabWaterFountainHorizontal3 = m_prefabWaterFountainHorizontal3;
        UtilitiesParticles.m_prefabWaterFountainHorizontal4 = m_prefabWaterFountainHorizontal4;
        UtilitiesParticles.m_prefabWaterFountainHorizontal5 = m_prefabWaterFountainHorizontal5;
        UtilitiesParticles.m_prefabWaterFountainHorizontal6 = m_prefabWaterFountainHorizontal6;
        UtilitiesParticles.m_prefabWaterFountainHorizontal7 = m_prefabWaterFountainHorizontal7;
        UtilitiesParticles.m_prefabWaterFountainHorizontal8 = m_prefabWaterFountainHorizontal8;
        UtilitiesParticles.m_prefabWaterFountainHorizontal9 = m_prefabWaterFountainHorizontal9;
        UtilitiesParticles.m_prefabWaterFountainHorizontal10 = m_prefabWaterFountainHorizontal10;
        UtilitiesParticles.m_prefabWaterFountainHorizontal15 = m_prefabWaterFountainHorizontal15;
        UtilitiesParticles.m_prefabWaterFountainHorizontal20 = m_prefabWaterFountainHorizontal20;
        UtilitiesParticles.m_prefabWaterFountainHorizontal25 = m_prefabWaterFountainHorizontal25;
        UtilitiesParticles.m_prefabWaterFountainHorizontal30 = m_prefabWaterFountainHorizontal30;
        UtilitiesParticles.m_prefabWaterFountainHorizontal35 = m_prefabWaterFountainHorizontal35;
        UtilitiesParticles.m_prefabWaterFountainHorizontal40 = m_prefabWaterFountainHorizontal40;
        UtilitiesParticles.m_prefabWaterFountainHorizontal16 = m_prefabWaterFountainHorizontal16;
        UtilitiesParticles.m_prefabWaterFountainVertical0_01 = m_prefabWaterFountainVertical0_01;
        UtilitiesParticles.m_prefabWaterFountainVertical1 = m_prefabWaterFountainVertical1;
        UtilitiesParticles.m_prefabWaterFountainVertical2 = m_prefabWaterFountainVertical2;
        UtilitiesParticles.m_prefabWaterFountainVertical3 = m_prefabWaterFountainVertical3;
        UtilitiesParticles.m_prefabWaterFountainVertical4 = m_prefabWaterFountainVertical4;
        UtilitiesParticles.m_prefabWaterFountainVertical5 = m_prefabWaterFountainVertical5;
        UtilitiesParticles.m_prefabWaterFountainVertical6 = m_prefabWaterFountainVertical6;
        UtilitiesParticles.m_prefabWaterFountainVertical7 = m_prefabWaterFountainVertical7;
        UtilitiesParticles.m_prefabWaterFountainVertical8 = m_prefabWaterFountainVertical8;
        UtilitiesParticles.m_prefabWaterFountainVertical9 = m_prefabWaterFountainVertical9;
        UtilitiesParticles.m_prefabWaterFountainVertical10 = m_prefabWaterFountainVertical10;
        UtilitiesParticles.m_prefabWaterFountainVertical11 = m_prefabWaterFountainVertical11;
        UtilitiesParticles.m_prefabWaterFountainVertical12 = m_prefabWaterFountainVertical12;

        m_controlscript = this;
        if(Application.isEditor)
        {
            m_apptype = APPTYPE_EDITOR;
            // In the editor the scenarios are always read from a fixed absolute folder.
            m_scenariohomedirectory = "C:/Cloud/builderapps/ScenariosUnity3D/";
        }
        else if(Application.isWebPlayer)
        {
            m_apptype = APPTYPE_WEBPLAYER;
            if(m_isdeveloping)
            {
                m_scenariohomedirectory = "file:///C:/Cloud/builderapps/ScenariosUnity3D/";
            }
            else
            {
                m_scenariohomedirectory = "ScenariosUnity3D/";
            }
        }
        else
        {
            m_apptype = APPTYPE_STANDALONE;
            if(m_isdeveloping)
            {
                m_scenariohomedirectory = "C:/Cloud/builderapps/ScenariosUnity3D/";
            }
            else
            {
                // A standalone build looks for scenarios in the examples folder under the
                // process's working directory.
                String pathCur = Path.GetFullPath(".");
                m_scenariohomedirectory = pathCur + "/examples/";
            }
        }

        m_version = Utilities.m_version;

        // Clears the initial "Debug report" text so the debug window starts with the chosen
        // directory.
        m_debugreport = string.Empty;
        m_debugreport += "m_scenariohomedirectory = " + m_scenariohomedirectory;

        m_scenarionames = new List<string>();
        m_scenarionames.Add("Select a scenario");

        DebugFilePrintLn("Reading scenario list: " + m_scenariohomedirectory + "scenarionames.txt");
        if(Application.isWebPlayer)
        {
            String url = m_scenariohomedirectory + "scenarionames.txt";
            // The web player downloads the list; Unity resumes the coroutine once the request is
            // done.
            WWW request = new WWW(url);
            yield return request;
            // Lines are split on either CRLF or LF. Empty lines, including the one after a
            // trailing newline, are kept as empty names.
            string[] lines = request.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
            int numlines = lines.Length;
            for(int nline = 0; nline < numlines; nline++)
            {
                string str = lines[nline];
                m_scenarionames.Add(str.Trim());
            }
        }
        else
        {
            // If the list file cannot be read, the error replaces the debug report and the list
            // keeps only its placeholder entry.
            try
            {
                // Create an instance of StreamReader to read from a file.
                // The using statement also closes the StreamReader.
                using(StreamReader sr = new StreamReader(m_scenariohomedirectory + "scenarionames.txt"))
                {
                    String line;
                    // Read lines from the file until the end of the file is reached.
                    while((line = sr.ReadLine()) != null)
                    {
                        m_scenarionames.Add(line.Trim());
                    }
                }
            }
            catch(Exception e)
            {
                m_debugreport = "Error in reading scenario list: " + e.Message;
            }
        }
    }

    private void OpenScenario(String scenarioname)
    {
        // Each scenario lives in a folder named after it; the main file inside is <name>.scenario.
        String scenariodirectory = m_scenariohomedirectory + scenarioname + "/";

        DebugPrintLn("Version number: " + m_version);
        DebugPrintLn("Scenario path = " + scenariodirectory);

        // In the web player OpenScenarioFile starts a download coroutine and returns null, so the
        // block below is skipped there; that coroutine calls InitialiseScenario later.
        m_scenario = OpenScenarioFile(scenarioname, scenariodirectory);

        if(m_scenario != null)
        {
            // A freshly opened scenario starts stopped: emitters are switched off so no particles
            // are produced, while the GameObjects are shown or hidden per the current smoke and
            // wake toggles.
            setEnabledSmokeForThings(false);
            setEnabledWakeForThings(false);

            setActiveSmokeForThings(m_showSmoke);
            setActiveWakeForThings(m_showWake);
        }
    }

    private GameObject loadModelOBJ(String modelname)
    {
        String newmodelname = string.Empty;
        // Local paths get a file URI prefix; web paths are used as given.
        if(Application.isWebPlayer)
        {
            newmodelname = modelname;
        }
        else
        {
            newmodelname = "file:///" + modelname;
        }

        // A prefab from Resources is instantiated at this script's position and rotation; the OBJ
        // component added below is given the path and does the model loading.
        GameObject gameObject = Instantiate(Resources.Load("Prefabs/ModelPrefab"), base.transform.position, base.transform.rotation) as GameObject;

        if(gameObject != null)
        {
            DebugFilePrintLn("gameObject created in loadModelOBJ: " + newmodelname);
            var objScript = gameObject.AddComponent<OBJ>();
            objScript.objPath = newmodelname;
        }
        else
        {
            DebugFilePrintLn("Failed to create gameObject in loadModelOBJ: " + newmodelname);
            DebugPrintLn("Failed to create gameObject in loadModelOBJ: " + newmodelname);
        }
        return gameObject;
    }

    private Scenario OpenScenarioFile(String scenarioname, String scenariodirectory)
    {
        // One loader serves the whole load; later calls such as loadKeyFrameDoubles and
        // createKeyFrame rely on state it keeps from loadScenarioFromLocal.
        ScenarioLoader loader = new ScenarioLoader();

        DebugPrintLn("Start loading XML scenario file: " + scenarioname + " at " + scenariodirectory);
        Scenario scenario = null;

        // Both branches use the same path; only the local branch returns a scenario, since the web
        // branch finishes asynchronously.
        if(Application.isWebPlayer)
        {
            string fpath = scenariodirectory + scenarioname + ".scenario";
            DebugPrintLn("webplayer method being called");
            StartCoroutine(loadScenarioFromURL(fpath, scenarioname, scenariodirectory, loader));
        }
        else
        {
            string fpath = scenariodirectory + scenarioname + ".scenario";
            DebugPrintLn("non-webplayer method being called");
            scenario = loader.loadScenarioFromLocal(scenariodirectory, fpath);
            DebugPrintLn("done loading scenario file: " + fpath);

            // A missing or unreadable file is logged and reported, and null tells OpenScenario to
            // skip the smoke and wake setup.
            if(scenario == null)
            {
                DebugFilePrintLn("Failed to get scenario file: " + scenarioname + " at " + scenariodirectory);
                ErrorReporter.report("Failed to get scenario file: " + scenarioname + " at " + scenariodirectory);

                return null;
            }

            // Keyframes can be embedded in the XML or, when none are found, read from a separate
            // gzipped array: the loop runs to the loader's m_numkeyframes and builds one KeyFrame
            // per first index of the array.
            int numkeyframes = scenario.m_keyframes.Count;
            DebugPrintLn("Number of keyframes loaded in scenario file = " + numkeyframes);
            if(numkeyframes == 0)
            {
                DebugPrintLn("We have no keyframes here so look for them in a gzipped file of floats");
                double[,,] doubles = loader.loadKeyFrameDoubles();
                for(int nkf = 0; nkf < loader.m_numkeyframes; nkf++)
                {
                    KeyFrame kf = loader.createKeyFrame(doubles, nkf);
                    scenario.m_keyframes.Add(kf);
                }
            }

            // The weather table has one row per keyframe and four columns; column 2 is the
            // visibility used for fog, and other code reads the wind and rain columns through
            // Thing's WEATHER constants.
            double[,] stateweatherdoubles = loader.loadStateWeatherDoublesFromLocal();

            // Without a weather file, a table is built from each keyframe's visibility with rain
            // set to 0; columns left unset keep the default 0.
            if(stateweatherdoubles == null)
            {
                int nframes = scenario.m_keyframes.Count;
                scenario.m_stateweather = new double[nframes, 4];
                for(int nkf = 0; nkf < nframes; nkf++)
                {
                    scenario.m_stateweather[nkf, 2] = scenario.m_keyframes[nkf].m_visibility;
                    scenario.m_stateweather[nkf, Thing.WEATHER_RAIN_VALUE] = 0.0; //assume rainfall = 0.0
                }
            }
            else
            {
                scenario.m_stateweather = stateweatherdoubles;
            }

            // m_hasMultiplemodels is true only for a list that is non-null and non-empty;
            // addSceneGraphNodes relies on the flag before reading the list.
            List<StringIntPair> mm = loader.loadMultipleModelsFileFromLocal();
            scenario.m_multiplemodels = mm;
            if(scenario.m_multiplemodels == null)
            {
                scenario.m_hasMultiplemodels = false;
            }
            else if(scenario.m_multiplemodels.Count == 0)
            {
                scenario.m_hasMultiplemodels = false;
            }
            else
            {
                scenario.m_hasMultiplemodels = true;
            }
            if(scenario.m_hasMultiplemodels)
            {
                for(int j4 = 0; j4 < scenario.m_multiplemodels.Count; j4++)
                {
                    StringIntPair pair = scenario.m_multiplemodels[j4];
                    DebugPrintLn("Multiple file: " + pair.s0 + " - " + pair.i1);
                }
            }
            else
            {
                DebugPrintLn("No multiple models in scenario");
            }

            // InitialiseScenario stores the scenario in m_scenario, so the loops after it read the
            // same object through the field.
            InitialiseScenario(scenario, scenarioname, scenariodirectory);
            DebugPrintLn("Tell the things where the scenario is");
            // Each thing gets a back-reference to its scenario; the manual train is held outside
            // the thing table and is linked separately below.
            for(int i = 0; i < m_scenario.m_thingtable.m_things.Count; i++)
            {
                Thing thing = m_scenario.m_thingtable.m_things[i];
                thing.m_scenario = m_scenario;
            }

            if (m_scenario.m_manualtrain != null)
            {
                m_scenario.m_manualtrain.m_scenario = m_scenario;
            }
        }
        return scenario;
    }

    /// <summary>
    /// Prepares a loaded scenario for display in a fixed order: fog from visibility, the
    /// scenario-scene thing, inactive nodes, manual control, the scene graph, then viewpoints.
    /// Inactive nodes must be marked before the scene graph is built because addSceneGraphNodes
    /// skips them; the node table must be updated for manual control before updateModel runs;
    /// viewpoints need m_p3Dnodes.
    /// </summary>
    public void InitialiseScenario(Scenario scenario, String scenarioname, String scenariodirectory)
    {
        DebugPrintLn("Inside ScenarioControlScript::InitialiseScenario(,,)");

        float time1 = Time.time;

        // The unit read from the scenario is replaced on the next line, so Next and Previous
        // always move by one second.
        m_debugtimeStepUnit = TimeServer.GetTIUCode(scenario.m_stimestepunitclick);

        m_debugtimeStepUnit = TimeServer.TIU_SECOND;

            m_scenario = scenario;
            if (m_scenario == null)
            {
                DebugPrintLn("m_scenario == null");
            }

            // The search needs at least as many weather rows as keyframes. Example: visibilities
            // of 5000, 900 and 20000 give 900, below the 10000 threshold, so fog is enabled.
            double minvisibility = 1000000;
            m_canShowFog = false;
            for (int nkf = 0; nkf < m_scenario.m_keyframes.Count; nkf++)
            {
                if (minvisibility > m_scenario.m_stateweather[nkf, 2])
                {
                    minvisibility = m_scenario.m_stateweather[nkf, 2];
                }
            }
            if (minvisibility < m_fogDistanceThreshold)
            {
                m_canShowFog = true;
            }

            // Fog and skybox are exclusive: with fog on, the skybox is removed and fog takes the
            // background colour.
            if (m_canShowFog)
            {
                RenderSettings.fog = true;
                RenderSettings.skybox = null; //do not let skybox be present when fog
                RenderSettings.fogColor = m_backgroundColor;
            }
            else
            {
                RenderSettings.fog = false;
                RenderSettings.skybox = sunny1Skybox;
            }

            //find scenarioscene
            for (int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
            {
                Thing thing = m_scenario.m_thingtable.m_things[ithing];
                // Only the first thing whose type is exactly "scenarioscene" is used, and it must
                // be a ThingScenarioSceneViewer for the cast to succeed.
                if (thing.m_type.Equals("scenarioscene"))
                {
                    m_scenario.m_scenarioscenething = (ThingScenarioSceneViewer)thing;
                    break;
                }
            }

            //identify inactive nodes in each thing
            for (int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
            {
                Thing thing = m_scenario.m_thingtable.m_things[ithing];
                // Each thing marks which of its nodes are inactive; addSceneGraphNodes and
                // updateModel then skip those nodes.
                thing.identifyInactiveNodes(m_scenario);
            }

            //identify manually controlled thing - just one thing, if present
            m_manuallycontrolledthing = m_scenario.m_thingtable.getManuallyControlledThing();
            // A manually controlled thing in the table takes precedence over the scenario's manual
            // train; the train also gets a reference back to this viewer.
            if (m_manuallycontrolledthing != null)
            {
                m_manualcontrolused = true;
                DebugPrintLn("Is manually controlled");
            }
            else if (m_scenario.m_manualtrain != null)
            {
                m_manualcontrolused = true;
                m_manuallycontrolledthing = m_scenario.m_manualtrain;
                m_scenario.m_manualtrain.m_scenarioviewer = this;
                DebugPrintLn("Is manually controlled train");
            }
            else
            {
                m_manualcontrolused = false;
                DebugPrintLn("Is not manually controlled");
            }

            if (m_manualcontrolused)
            {
                // The node table is updated for the manual thing and its manual state is
                // initialised from the keyframes before the scene graph and first updateModel run.
                m_scenario.m_nodetable.updateAsManualForThing(m_manuallycontrolledthing);
                m_manuallycontrolledthing.initialiseStateManual(m_scenario.m_keyframes, m_scenario.m_nodetable);
            }

            DebugPrintLn("Initialising scene graph");
            // Any result other than "OK" is reported, but initialisation carries on to the
            // viewpoints.
            String retvalue = InitialiseSceneGraph(scenario, scenariodirectory);
            if (!retvalue.Equals("OK"))
            {
                ErrorReporter.report(retvalue + " in initialising scenario in 3D");
            }

            new WaitForSeconds(3.0F);
            float time3 = Time.time;
            float dt1 = time3 - time1;
            DebugPrintLn("Done initialising scene graph in " + dt1 + " secs");

            DebugPrintLn("Adding viewpoints");
            // Viewpoints are listed thing by thing, dynamic ones before static ones. A viewpoint
            // named like its thing is listed flush; the others are indented by three spaces so
            // they appear grouped under it.
            m_viewpoints.Clear();//reset viewpoint list
            for (int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
            {
                Thing thing = m_scenario.m_thingtable.m_things[ithing];
                for (int ivptry = 0; ivptry < thing.m_viewpointdynamics.Count; ivptry++)
                {
                    ViewpointDynamic vpdyn = thing.m_viewpointdynamics[ivptry];
                    if (thing.m_name.Equals(vpdyn.m_name))
                    {
                        vpdyn.m_listname = vpdyn.m_name;
                    }
                    else
                    {
                        vpdyn.m_listname = "   " + vpdyn.m_name;
                    }
                    m_viewpoints.Add(vpdyn);
                    // Each viewpoint's GameObjects are hung into the scene graph through
                    // m_p3Dnodes, so this must follow InitialiseSceneGraph.
                    thing.addViewpointToScenegraph(vpdyn, m_p3Dnodes, m_scenario);
                    // Every camera starts disabled; only the first viewpoint's camera is enabled
                    // below, so one camera renders at a time.
                    vpdyn.m_camera.enabled = false;//all set off to start with
                }
                for (int ivptry = 0; ivptry < thing.m_viewpointstatics.Count; ivptry++)
                {
                    ViewpointStatic vpstat = thing.m_viewpointstatics[ivptry];
                    if (thing.m_name.Equals(vpstat.m_name))
                    {
                        vpstat.m_listname = vpstat.m_name;
                    }
                    else
                    {
                        vpstat.m_listname = "   " + vpstat.m_name;
                    }
                    m_viewpoints.Add(vpstat);
                    thing.addViewpointToScenegraph(vpstat, m_p3Dnodes, m_scenario);
                    vpstat.m_camera.enabled = false;//all set off to start with
                }
            }
            // Precondition: the scenario yields at least one viewpoint, since entry 0 is selected
            // without a check.
            m_selectedviewpointlistname = m_viewpoints[0].m_listname;
            m_camptr = 0;
            m_viewpoints[0].m_camera.enabled = true;
            m_currentcamera = m_viewpoints[0].m_camera;
            m_currentviewpoint = m_viewpoints[0];
            DebugPrintLn("Done adding viewpoints");

            m_scenario = scenario;

            //if we got here then the scenario opened correctly
            //we can now update additional GUI information
            if (m_scenario != null)
            {
                // m_fileLoaded lets Update start advancing time once Play is pressed.
                m_fileLoaded = true;
                m_scenarioname = scenarioname;
            }
            else
            {
                m_scenarioname = "[None]";
                m_fileLoaded = false;
            }

            DebugPrintLn("Done ScenarioControlScript::InitialiseScenario(,,)");
    }

    /// <summary>
    /// Web-player counterpart of the local branch of OpenScenarioFile: each file is downloaded in
    /// turn, waiting on the request, and InitialiseScenario runs only after all of them, so the
    /// viewer stays unloaded until the downloads finish.
    /// </summary>
    private IEnumerator loadScenarioFromURL(string fpath, string scenarioname, string scenariodirectory, ScenarioLoader loader)
    {
        WWW request = new WWW(fpath);
        while(!request.isDone)
        {
            yield return request;
        }

        DebugPrintLn("request.bytesDownloaded = " + request.bytesDownloaded);
        string strxml = request.text;

        DebugPrintLn("Inside loadScenarioFromURL with URL " + fpath);
        // The XML gives the scenario without its keyframes; the loader keeps the count used by the
        // loop below.
        Scenario scenario = loader.loadScenarioFromXML(strxml);//does not include keyframes
        DebugPrintLn("Done loading scenario from XML");
        int nframes = scenario.m_keyframes.Count;
        DebugPrintLn("Number of keyframes loaded in scenario file = " + nframes);
        if(nframes == 0)
        {
            DebugPrintLn("We have no keyframes here so look for them in a text file of floats");
            // Here the keyframe array comes as text and is parsed by
            // Utilities.loadArray3DFromString instead of being read as gzip.
            string fname_floats = scenariodirectory + "/" + scenarioname + "_floats_array.txt";
            DebugPrintLn("Opening float file: " + fname_floats);
            WWW request2 = new WWW(fname_floats);
            while(!request2.isDone)
            {
                yield return request2;
            }
            DebugPrintLn("request2.bytesDownloaded = " + request2.bytesDownloaded);
            string strdoubles = request2.text;
            double[,,] doubles = Utilities.loadArray3DFromString(strdoubles);
            for(int nkf = 0; nkf < loader.m_numkeyframes; nkf++)
            {
                KeyFrame kf = loader.createKeyFrame(doubles, nkf);
                scenario.m_keyframes.Add(kf);
            }
        }

        double[,] wdoubles = null;
        // weather.xml sits in the scenario folder; the loader returns null when it yields no
        // table, and the same visibility-only fallback as the local branch is built.
        string weatherpath = scenariodirectory + "weather.xml";
        DebugPrintLn("Attempting to open weather file: " + weatherpath);
        WWW request3 = new WWW(weatherpath);
        while(!request3.isDone)
        {
            yield return request3;
        }
        string strweatherxml = request3.text;
        wdoubles = loader.loadWeatherFromXML(strweatherxml);
        DebugPrintLn("Succeeded in opening weather file: " + weatherpath);

        if(wdoubles == null)
        {
            int numkeyframes = scenario.m_keyframes.Count;
            scenario.m_stateweather = new double[numkeyframes, 4];
            for(int nkf = 0; nkf < numkeyframes; nkf++)
            {
                scenario.m_stateweather[nkf, 2] = scenario.m_keyframes[nkf].m_visibility;
                scenario.m_stateweather[nkf, Thing.WEATHER_RAIN_VALUE] = 0.0; //assume rainfall = 0.0
            }
            wdoubles = scenario.m_stateweather;
        }
        else
        {
            scenario.m_stateweather = wdoubles;
        }

        // modelcounts.txt lists models that are split into several OBJ files and how many parts
        // each has.
        string multiplemodelpath = scenariodirectory + "modelcounts.txt";
        DebugPrintLn("Attempting to open multiple models file: " + multiplemodelpath);
        WWW request4 = new WWW(multiplemodelpath);
        // The wait loop is entered only if the request reports no error when first checked; the
        // text is read in either case.
        if(string.IsNullOrEmpty(request4.error))
        {
            while(!request4.isDone)
            {
                yield return request4;
            }
        }

        string strmultiplemodel = request4.text.Trim();
        DebugPrintLn("strmultiplemodel: " + strmultiplemodel);
        // The parsed pairs drive the same flag as the local path; the logging loop below assumes a
        // non-null list.
        scenario.m_multiplemodels = Utilities.getValuesFromStringStringIntPairs(strmultiplemodel, string.Empty);
        DebugPrintLn("Succeeded in opening multiple model file: " + multiplemodelpath);
        if(scenario.m_multiplemodels == null)
        {
            scenario.m_hasMultiplemodels = false;
        }
        else if(scenario.m_multiplemodels.Count == 0)
        {
            scenario.m_hasMultiplemodels = false;
        }
        else
        {
            scenario.m_hasMultiplemodels = true;
        }
        for(int j4 = 0; j4 < scenario.m_multiplemodels.Count; j4++)
        {
            StringIntPair pair = scenario.m_multiplemodels[j4];
            DebugPrintLn("Multiple file: " + pair.s0 + " - " + pair.i1);
        }

        // Same finishing steps as the local path: initialise, then give each thing a reference to
        // the scenario.
        InitialiseScenario(scenario, scenarioname, scenariodirectory);
        DebugPrintLn("Tell the things where the scenario is");
        for(int i = 0; i < m_scenario.m_thingtable.m_things.Count; i++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[i];
            thing.m_scenario = m_scenario;
        }
    }

    /// <summary>
    /// Builds the fallback weather table used when no weather file exists: one row per keyframe,
    /// visibility in column 2 and rain 0; it downloads nothing.
    /// </summary>
    public void loadStateWeatherDoublesFromURL(Scenario scenario)
    {
        DebugPrintLn("Inside ScenarioControlScript:loadStateWeatherDoublesFromURL");
        int nframes = scenario.m_keyframes.Count;
        scenario.m_stateweather = new double[nframes, 4];
        for(int nkf = 0; nkf < nframes; nkf++)
        {
            scenario.m_stateweather[nkf, 2] = scenario.m_keyframes[nkf].m_visibility;
            scenario.m_stateweather[nkf, Thing.WEATHER_RAIN_VALUE] = 0.0; //assume rainfall = 0.0
        }
        DebugPrintLn("Done ScenarioControlScript:loadStateWeatherDoublesFromURL");
    }

    private String InitialiseSceneGraph(Scenario scenario, String scenarioDirectory)
    {
            String retvalue = "OK";
            // The node table, keyframes, folder, display type and UTM bounds are copied to fields
            // because the per-node methods read only fields.
            m_nodetable = scenario.m_nodetable;
            m_keyframes = scenario.m_keyframes;
            m_scenariodirectory = scenarioDirectory;
            m_timemultiplier = 1;
            m_timeDisplayType = scenario.m_timedisplay;
            m_minUTM_x = scenario.m_minUTM_x;
            m_minUTM_y = scenario.m_minUTM_y;
            m_maxUTM_x = scenario.m_maxUTM_x;
            m_maxUTM_y = scenario.m_maxUTM_y;

            // Node types must all be known before any node is updated; the first unknown type
            // returns its error string.
            retvalue = populateIntNodetypes();
            if (!retvalue.Equals("OK"))
            {
                return retvalue;
            }

            m_startTime = new TimeStamp(scenario.m_simulationstartTime).getTime();
            m_stopTime = new TimeStamp(scenario.m_simulationstopTime).getTime();
            // setCurrentTime sets the skip flag at its end, so the slider's first change after
            // loading is ignored instead of being taken as a seek.
            setSkipSldTimeChanged(false);
            setCurrentTime(m_startTime);

            //now set up scene graph - one game object per node, use node matrices to drive
            this.getSceneNodeScenarioNew(scenario);

            // updatemanual true lets the first update measure a manual time step from the stored
            // last time.
            bool updatemanual = true;
            DebugPrintLn("About to update model");
            // StartCoroutine runs updateModel at once up to its first yield, which comes after the
            // node loop, so the flag is true for that whole loop: manual nodes are placed from
            // keyframes this once. It is false again before the rest of updateModel runs on the
            // next frame.
            m_isinitialisingModel = true;
            StartCoroutine(updateModel(updatemanual));
            m_isinitialisingModel = false;
            DebugPrintLn("Model updated");
        
        return retvalue;
    }

    /// <summary>
    /// Rebuilds the Unity hierarchy from the node table: arrays sized to the node count, old
    /// children of m_sceneRoot destroyed, the tree rebuilt from node 0, optional default terrain
    /// added, then smoke and wake particles attached under the new nodes.
    /// </summary>
    public void getSceneNodeScenarioNew(Scenario scenario)
    {
        int numnodes = m_nodetable.m_noderecords.Count;
        DebugPrintLn("numnodes = " + numnodes);

        // Arrays are indexed by node number; entries for inactive nodes stay null.
        m_p3Dnodes = new GameObject[numnodes];
        m_v3dnode_T = new Vector3[numnodes];
        m_v3dnode_S = new Vector3[numnodes];
        m_sgnodes = new List<SGNode>();

        for(int nnode = 0; nnode < numnodes; nnode++)
        {
            m_v3dnode_T[nnode] = new Vector3();
            m_v3dnode_S[nnode] = new Vector3();
        }

        // Destroy takes effect at the end of the frame, so old and new objects coexist until then.
        foreach(Transform child in m_sceneRoot.transform)//clear it
        {
            Destroy(child.gameObject);
        }

        //add the game object with the corresponding transforms for the nodes
        addSceneGraphNodes(m_sceneRoot, -1, 0);

        DebugPrintLn("Added nodes to node table");

        // A scenario that uses the default terrain loads models/terrain/defaultterrain.obj as a
        // direct child of the scene root.
        if(m_scenario.m_useddefaultterrain)
        {
            String hmodelpath = m_scenariodirectory + "models/terrain/defaultterrain.obj";
            GameObject go = this.loadModelOBJ(hmodelpath);
            if(go != null)
            {
                DebugPrintLn("Adding default terrain to scenegraph: " + hmodelpath);
                go.transform.parent = m_sceneRoot.transform;
            }
            else
            {
                DebugPrintLn("Failed to add default terrain to scenegraph: " + hmodelpath);
            }
        }

        // Smoke and wake are attached even while hidden, so that their buttons can show them later.
        attachSmokeToThings();
        // Particles are created whether or not smoke is shown, and hidden here when the toggle is
        // off.
        if(!m_showSmoke)
        {
            setActiveSmokeForThings(false);
        }

        attachWakeToThings();
        if(!m_showWake)
        {
            setActiveWakeForThings(false);
        }
    }

    /// <summary>
    /// Creates one smoke particle object per funnel or chimney and parents it to the thing's RX_S
    /// node, so the smoke follows that node's roll and scale. The arrays set here are the ones the
    /// smoke and wake helpers later null-check.
    /// </summary>
    public void attachSmokeToThings()
    {
        for(int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[ithing];

            // Side- and stern-wheelers are cast to ThingNavalViewer and locomotives to
            // ThingLocomotiveViewer; other thing types get no smoke.
            if(thing.m_itype == Thing.ORIGINAL_ITYPE_SIDEWHEELER || thing.m_itype == Thing.ORIGINAL_ITYPE_STERNWHEELER)
            {
                ThingNavalViewer thingnaval = (ThingNavalViewer)thing;
                int nnode_RX_S = thingnaval.m_nnode_RX_S;  //insert as child of this node
                int numfunnels = thingnaval.m_funnelsmokeposcoords.Length; //for each funnel

                thingnaval.m_gameobjectfunnelsmoke = new GameObject[numfunnels];
                for(int ifunnel = 0; ifunnel < numfunnels; ifunnel++)
                {
                    DoubleTriplet triplet = thingnaval.m_funnelsmokeposcoords[ifunnel];
                    double diameter = thingnaval.m_funneldiameter[ifunnel];
                    String strcol = thingnaval.m_shipattributes.m_smokecolour;
                    // Funnel positions are stored in the thing's own coordinates and made relative
                    // to its centre. Example: a funnel at (12, 0, 8) with centre (10, 0, 3) gives
                    // offsets (2, 0, 5).
                    double l = triplet.d0 - thingnaval.m_centre[0];
                    double w = triplet.d1 - thingnaval.m_centre[1];
                    double d = triplet.d2 - thingnaval.m_centre[2];

                    GameObject go = UtilitiesParticles.getFunnelSmokeParticles(l, w, d, diameter, strcol);
                    go.transform.parent = m_p3Dnodes[nnode_RX_S].transform;
                    thingnaval.m_gameobjectfunnelsmoke[ifunnel] = go;
                }
            }
            else if(thing.m_itype == Thing.ORIGINAL_ITYPE_LOCOMOTIVE)
            {
                ThingLocomotiveViewer thingloco = (ThingLocomotiveViewer) thing;
                int nnode_RX_S = thingloco.m_nnode_RX_S;  //insert as child of this node
                int numchimneys = thingloco.m_chimneysmokeposcoords.Length; //for each chimney

                thingloco.m_gameobjectchimneysmoke = new GameObject[numchimneys];
                for(int ichimney = 0; ichimney < numchimneys; ichimney++)
                {
                    DoubleTriplet triplet = thingloco.m_chimneysmokeposcoords[ichimney];
                    double diameter = thingloco.m_chimneydiameter[ichimney];
                    String strcol = thingloco.m_smokecolour;
                    // For locomotives only the depth is taken relative to the centre; the length
                    // coordinate is used as is and the width gets 20.0 added.
                    double l = triplet.d0;
                    double w = triplet.d1 + 20.0;
                    double d = triplet.d2 - thingloco.m_centre[2];

                    GameObject go = UtilitiesParticles.getFunnelSmokeParticles(l, w, d, diameter, strcol);
                    go.transform.parent = m_p3Dnodes[nnode_RX_S].transform;
                    thingloco.m_gameobjectchimneysmoke[ichimney] = go;
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides whole smoke GameObjects. Things without smoke have a null array and are
    /// skipped; a hidden object produces no particles whatever its emitter state.
    /// </summary>
    public void setActiveSmokeForThings(bool value)
    {
        for(int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[ithing];

            if(thing.m_itype == Thing.ORIGINAL_ITYPE_SIDEWHEELER || thing.m_itype == Thing.ORIGINAL_ITYPE_STERNWHEELER)
            {
                ThingNavalViewer thingnaval = (ThingNavalViewer)thing;

                //form funnel smoke
                if (thingnaval.m_gameobjectfunnelsmoke != null)
                {
                    for (int i = 0; i < thingnaval.m_gameobjectfunnelsmoke.Length; i++)
                    {
                        thingnaval.m_gameobjectfunnelsmoke[i].SetActive(value);
                    }
                }
            }
            else if(thing.m_itype == Thing.ORIGINAL_ITYPE_LOCOMOTIVE)
            {
                ThingLocomotiveViewer thingloco = (ThingLocomotiveViewer) thing;
                //form chimney smoke
                if(thingloco.m_gameobjectchimneysmoke != null)
                {
                    for(int i = 0; i < thingloco.m_gameobjectchimneysmoke.Length; i++)
                    {
                        thingloco.m_gameobjectchimneysmoke[i].SetActive(value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches only the particle emitters on or off, leaving the objects visible, so existing
    /// particles can remain while no new ones are made. Each smoke object must carry a
    /// ParticleEmitter.
    /// </summary>
    public void setEnabledSmokeForThings(bool value)
    {
        for(int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[ithing];

            if(thing.m_itype == Thing.ORIGINAL_ITYPE_SIDEWHEELER || thing.m_itype == Thing.ORIGINAL_ITYPE_STERNWHEELER)
            {
                ThingNavalViewer thingnaval = (ThingNavalViewer)thing;

                //form funnel smoke
                if (thingnaval.m_gameobjectfunnelsmoke != null)
                {
                    for (int i = 0; i < thingnaval.m_gameobjectfunnelsmoke.Length; i++)
                    {
                        ParticleEmitter pe = thingnaval.m_gameobjectfunnelsmoke[i].GetComponent<ParticleEmitter>();
                        pe.enabled = value;
                    }
                }
            }
            else if(thing.m_itype == Thing.ORIGINAL_ITYPE_LOCOMOTIVE)
            {
                ThingLocomotiveViewer thingloco = (ThingLocomotiveViewer) thing;
                //form chimney smoke
                if(thingloco.m_gameobjectchimneysmoke != null)
                {
                    for(int i = 0; i < thingloco.m_gameobjectchimneysmoke.Length; i++)
                    {
                        ParticleEmitter pe = thingloco.m_gameobjectchimneysmoke[i].GetComponent<ParticleEmitter>();
                        pe.enabled = value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates wake particles for side-wheelers, stern-wheelers and sail ships: a bow-front effect
    /// and a boundary-layer effect for each, plus paddle splashes for the paddle steamers, each
    /// parented to the node the thing names for it and stored in the thing's m_gameobjectwake
    /// slots.
    /// </summary>
    public void attachWakeToThings()
    {
        for(int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[ithing];

            if(thing.m_itype == Thing.ORIGINAL_ITYPE_SIDEWHEELER || thing.m_itype == Thing.ORIGINAL_ITYPE_STERNWHEELER || thing.m_itype == Thing.ORIGINAL_ITYPE_SAILSHIP)
            {
                int nnode_bowwavefrontnode_T = thing.m_nnode_bowwavefrontnode_T;
                // A negative bow node index means the thing has no wake nodes, and it gets no wake
                // objects at all.
                if(nnode_bowwavefrontnode_T < 0)
                {
                    continue;
                }
                float speed = 0f;
                double resbase = 0.0;

                // The bow effect is created at speed 0; updateWakes later sets its speed from the
                // keyframes.
                GameObject go1 = UtilitiesParticles.getBowFrontParticles(speed, resbase);

                go1.transform.parent = m_p3Dnodes[nnode_bowwavefrontnode_T].transform;
                thing.m_gameobjectwake[thing.WAKE_BOWWAVEFRONT1] = go1;
                float speedscale = 1f;
                int layers = 1;
                float baseamount = 1f;  //per layer
                float beammult = 0f;
                DebugPrintLn("About to select bow wave parameters");
                // Per-type particle settings for the boundary layer; the defaults above stay in
                // force for any other type.
                switch(thing.m_itype)
                {
                    case Thing.ORIGINAL_ITYPE_SAILSHIP:
                        speedscale = 1.0f;
                        layers = 1;
                        baseamount = 1f;
                        beammult = 0.1f;
                        break;
                    case Thing.ORIGINAL_ITYPE_STERNWHEELER:
                        speedscale = 5f;
                        layers = 5;
                        baseamount = 5f;
                        beammult = 0.6f;
                        break;
                    case Thing.ORIGINAL_ITYPE_SIDEWHEELER:
                        speedscale = 5f;
                        layers = 5;
                        baseamount = 5f;
                        beammult = 0.8f;
                        break;

                }
                DebugPrintLn("Done selecting bow wave parameters");

                ThingNavalViewer thingnaval = (ThingNavalViewer)thing;
                // Width of the boundary layer is a fraction of the scaled beam. Example: a
                // side-wheeler with beam 10 and m_f 1.5 gives 0.8 × 15 = 12.
                float width = beammult * (float)(thingnaval.m_beam * thingnaval.m_f);

                GameObject go2 = UtilitiesParticles.getBoundaryLayerParticles(width, speedscale, layers, baseamount);
                int nodeindex = thing.m_nnode_boundarylayernode_T;
                go2.transform.parent = m_p3Dnodes[nodeindex].transform;
                thing.m_gameobjectwake[thing.WAKE_BOUNDARYLAYER] = go2;

                if(thing.m_itype == Thing.ORIGINAL_ITYPE_SIDEWHEELER)
                {
                    ThingSideWheelerPaddleSteamerViewer thingsw = (ThingSideWheelerPaddleSteamerViewer)thing;
                    //paddle wakes port starboard
                    float bladewidth = (float)thingsw.m_shipattributes.m_bladewidth;
                    // For side-wheelers the wheel radius is scaled by m_f and the blade width is
                    // not, and each of the two paddle wakes gets its own particle object.
                    float wheelradius = (float)(thingsw.m_shipattributes.m_wheelradius * thingsw.m_f);
                    float amount = 1.0f;
                    float speedscale2 = wheelradius / 1.0f;
                    float speedstart = 0.0f;

                    GameObject go3 = UtilitiesParticles.getPaddleSplashParticles(amount, speedscale2, speedstart, bladewidth);
                    int paddlenodeindex = thingsw.m_nnode_portwheelwakenode_T_RY;
                    go3.transform.parent = m_p3Dnodes[paddlenodeindex].transform;
                    thingsw.m_gameobjectwake[thingsw.WAKE_PADDLEWAKEPORT] = go3;
                    GameObject go4 = UtilitiesParticles.getPaddleSplashParticles(amount, speedscale2, speedstart, bladewidth);
                    paddlenodeindex = thingsw.m_nnode_starboardwheelwakenode_T_RY;
                    go4.transform.parent = m_p3Dnodes[paddlenodeindex].transform;
                    thingsw.m_gameobjectwake[thingsw.WAKE_PADDLEWAKESTAR] = go4;
                }
                else if(thing.m_itype == Thing.ORIGINAL_ITYPE_STERNWHEELER)
                {
                    ThingSternWheelerPaddleSteamerViewer thingsw = (ThingSternWheelerPaddleSteamerViewer)thing;
                    //paddle wakes port starboard
                    float bladewidth = (float)(thingsw.m_shipattributes.m_bladewidth * thingsw.m_f);
                    // For stern-wheelers the blade width is scaled and the radius is not. Example:
                    // radius 5 gives a speed scale of 5 / 2.5 = 2, with emission six times the
                    // side-wheeler amount.
                    float wheelradius = (float)thingsw.m_shipattributes.m_wheelradius;
                    float amount = 6.0f;
                    float speedscale2 = wheelradius / 2.5f;
                    float speedstart = -0.5f;
                    GameObject go3 = UtilitiesParticles.getPaddleSplashParticles(amount, speedscale2, speedstart, bladewidth);
                    int paddlenodeindex = thingsw.m_nnode_sternwheelwakenode_T_RY;
                    go3.transform.parent = m_p3Dnodes[paddlenodeindex].transform;
                    thingsw.m_gameobjectwake[thingsw.WAKE_PADDLEWAKE] = go3;
                }
            }
        }       
    }

    /// <summary>
    /// Toggles hard shadows on the directional light, the only light this script controls.
    /// </summary>
    public void setActiveShadow(bool value)
    {
        if(value)
        {
            m_directionalLight1.light.shadows = LightShadows.Hard;
        }
        else
        {
            m_directionalLight1.light.shadows = LightShadows.None;
        }
    }

    /// <summary>
    /// Shows or hides all wake objects of the ship types. Slots are null-checked because sail ships
    /// fill only the bow and boundary-layer slots and a thing with no wake node fills none.
    /// </summary>
    public void setActiveWakeForThings(bool value)
    {
        for(int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[ithing];

            if(thing.m_itype == Thing.ORIGINAL_ITYPE_SIDEWHEELER)
            {
                ThingSideWheelerPaddleSteamerViewer thingsw = (ThingSideWheelerPaddleSteamerViewer)thing;
                if(thingsw.m_gameobjectwake != null)
                {
                    for(int i = 0; i < thingsw.m_gameobjectwake.Length; i++)
                    {
                        if(thingsw.m_gameobjectwake[i] != null)
                        {
                            thingsw.m_gameobjectwake[i].SetActive(value);
                        }
                    }
                }
            }
            else if(thing.m_itype == Thing.ORIGINAL_ITYPE_STERNWHEELER)
            {
                ThingSternWheelerPaddleSteamerViewer thingsw = (ThingSternWheelerPaddleSteamerViewer)thing;
                if(thingsw.m_gameobjectwake != null)
                {
                    for(int i = 0; i < thingsw.m_gameobjectwake.Length; i++)
                    {
                        if(thingsw.m_gameobjectwake[i] != null)
                        {
                            thingsw.m_gameobjectwake[i].SetActive(value);
                        }
                    }
                }
            }
            else if(thing.m_itype == Thing.ORIGINAL_ITYPE_SAILSHIP)
            {
                ThingSailshipViewer thingss = (ThingSailshipViewer)thing;

                //form wakes, if present
                if(thingss.m_gameobjectwake != null)
                {
                    for(int i = 0; i < thingss.m_gameobjectwake.Length; i++)
                    {
                        if(thingss.m_gameobjectwake[i] != null)
                        {
                            thingss.m_gameobjectwake[i].SetActive(value);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Emitter-level counterpart of setActiveWakeForThings, used by OnPlay and OpenScenario to
    /// start or stop particle production without hiding existing particles.
    /// </summary>
    public void setEnabledWakeForThings(bool value)
    {
        for(int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[ithing];

            if(thing.m_itype == Thing.ORIGINAL_ITYPE_SIDEWHEELER)
            {
                ThingSideWheelerPaddleSteamerViewer thingsw = (ThingSideWheelerPaddleSteamerViewer)thing;
                if(thingsw.m_gameobjectwake != null)
                {
                    for(int k = 0; k < thingsw.m_gameobjectwake.Length; k++)
                    {
                        if(thingsw.m_gameobjectwake[k] != null)
                        {
                            ParticleEmitter pe = thingsw.m_gameobjectwake [k].GetComponent<ParticleEmitter> ();
                            pe.enabled = value;
                        }
                    }
                }
            }
            else if(thing.m_itype == Thing.ORIGINAL_ITYPE_STERNWHEELER)
            {
                ThingSternWheelerPaddleSteamerViewer thingsw = (ThingSternWheelerPaddleSteamerViewer)thing;
                if(thingsw.m_gameobjectwake != null)
                {
                    for(int k = 0; k < thingsw.m_gameobjectwake.Length; k++)
                    {
                        if(thingsw.m_gameobjectwake[k] != null)
                        {
                            ParticleEmitter pe = thingsw.m_gameobjectwake [k].GetComponent<ParticleEmitter> ();
                            pe.enabled = value;
                        }
                    }
                }
            }
            else if(thing.m_itype == Thing.ORIGINAL_ITYPE_SAILSHIP)
            {
                ThingSailshipViewer thingss = (ThingSailshipViewer)thing;

                //form wakes, if present
                if(thingss.m_gameobjectwake != null)
                {
                    for(int k = 0; k < thingss.m_gameobjectwake.Length; k++)
                    {
                        if(thingss.m_gameobjectwake[k] != null)
                        {
                            ParticleEmitter pe = thingss.m_gameobjectwake [k].GetComponent<ParticleEmitter> ();
                            pe.enabled = value;
                        }
                    }
                }
            }
        }
    }

    public void addSceneGraphNodes(GameObject parentgameobject, int nparentnode, int nnode)
    {
        // Recursively turns the node table into Unity GameObjects. Each record must name
        // nparentnode as its parent; the root is visited with −1, so node 0's record must have
        // parent −1.
        NodeRecordNew noderec = m_nodetable.m_noderecords[nnode];

        if (!noderec.m_isactive) //do not include inactive nodes
        {
            return;
        }

        // An inactive node returns before its children are visited, so its whole subtree is left
        // out.
        String nodetype = noderec.m_nodetype;
        String thingname = noderec.m_thingname;
        int parentnode = noderec.m_parent;

        // A mismatch stops this branch, leaving the node and its subtree without GameObjects.
        if(parentnode != nparentnode)
        {
            DebugPrintLn("Error - inconsistent parent nodes");
            return;
        }

        // nparentx is the node number children will record as their parent; it stays at
        // nparentnode when this node makes no GameObject of its own.
        int nparentx = 0;
        GameObject go = null;

        // MODEL nodes load geometry as children of the parent's GameObject and do not get a
        // GameObject of their own.
        if(nodetype.Equals("MODEL"))
        {
            String modelpath = m_scenariodirectory + "models/" + thingname + "/" + noderec.m_modelname + ".obj";
            GameObject goparent = loadModelOBJ(modelpath);
            if(goparent != null)
            {
                DebugFilePrintLn("Adding MODEL to scenegraph: " + modelpath);
                goparent.transform.parent = parentgameobject.transform;
            }
            else
            {
                DebugFilePrintLn("Failed to add MODEL to scenegraph: " + modelpath);
            }

            //get the list of multiple files for the model of this thing, if any exist
            if(m_scenario.m_hasMultiplemodels)
            {
                // The key is "<thing>/<model>"; a pair with count N adds files __2 to __N.
                // Example: count 3 loads hull.obj, hull__2.obj and hull__3.obj.
                String modelthingname = thingname + "/" + noderec.m_modelname;
                //scan list for matching name
                for(int j4 = 0; j4 < m_scenario.m_multiplemodels.Count; j4++)
                {
                    StringIntPair pair = m_scenario.m_multiplemodels[j4];
                    if(modelthingname.Equals(pair.s0))
                    {
                        int count = pair.i1;
                        for(int m = 2; m <= count; m++)
                        {
                            modelpath = m_scenariodirectory + "models/" + thingname + "/" + noderec.m_modelname + "__" + m + ".obj";
                            goparent = loadModelOBJ(modelpath);
                            if(goparent != null)
                            {
                                DebugFilePrintLn("Adding MODEL to scenegraph: " + modelpath);
                                goparent.transform.parent = parentgameobject.transform;
                            }
                            else
                            {
                                DebugFilePrintLn("Failed to add MODEL to scenegraph: " + modelpath);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Every other node type becomes an empty GameObject named after its number and type,
            // so the hierarchy is readable in the editor.
            String nameob = "Node " + nnode + ": " + nodetype;
            go = new GameObject(nameob);
            go.transform.parent = parentgameobject.transform;
            nparentx = nnode;
        }

        // For a MODEL node the parent's GameObject stands in, so its children hang from the parent
        // and m_p3Dnodes points at the parent.
        if(go == null)
        {
            go = parentgameobject;
            nparentx = nparentnode;
        }

        // Children are attached before this node's entry in m_p3Dnodes is set, which is why
        // m_sgnodes is in post-order.
        List<int> children = getChildNodes(nnode);
        for(int i = 0; i < children.Count; i++)
        {
            addSceneGraphNodes(go, nparentx, children[i]);
        }
        m_p3Dnodes[nnode] = go;

        SGNode sgnode = new SGNode(nnode, nodetype, nparentnode, m_p3Dnodes[nnode]);
        m_sgnodes.Add(sgnode);
    }

    /// <summary>
    /// Scans the whole table for records whose parent is nnode and returns them in index order,
    /// inactive ones included; called once per visited node, so building the graph takes time
    /// proportional to the square of the node count.
    /// </summary>
    public List<int> getChildNodes(int nnode)
    {
        List<int> children = new List<int>();
        for(int i = 0; i < m_nodetable.m_noderecords.Count; i++)
        {
            NodeRecordNew noderec = m_nodetable.m_noderecords[i];
            if (noderec.m_parent == nnode)
            {
                children.Add(i);
            }
        }
        return children;
    }

    /// <summary>
    /// Moves the viewer to a time and derives the keyframe position, the display string and the
    /// slider position. Example with 2 keyframes per second: 5.37 s after the start gives 10.74,
    /// truncated to keyframe 10. A time before the start gives keyframe 0.
    /// </summary>
    public void setCurrentTime(DTime dtime)
    {
        double keyframespersecond = m_scenario.m_keyframespersecond;
        m_currentTime = dtime;

        double duration = TimeServer.DurationInSeconds(m_startTime, dtime);
        m_currentkeyframe = (int)(duration * keyframespersecond);
        if (m_currentkeyframe < 0)
        {
            m_currentkeyframe = 0;
        }
        // The centiseconds come from TimeServer.CentiSeconds of the time itself, not from the
        // duration; interpolation expects 0 to 99.
        m_currentCentisecondsIntoKeyframe = TimeServer.CentiSeconds(dtime); //not yet use of keyframespersecond

        String str = getTimeDisplayString(m_currentTime);
        m_strcurrenttime = str;

        // Both spans come from TimeServer.Subtract; a zero-length scenario would divide by zero,
        // so the slider is set to 0 instead.
        double timetotal = TimeServer.Subtract(m_stopTime, m_startTime);
        double timetodate = TimeServer.Subtract(dtime, m_startTime);
        if (timetotal == 0.0)
        {
            m_timeslidervalue = 0;
        }
        else
        {
            // Example: 45 minutes into a 180-minute scenario gives 0.25 × 2250 = 562.5.
            m_timeslidervalue = (float)(timetodate/timetotal * 1.0 * m_NTIMESLIDERSTEPS);
        }

        // Marks the slider change as made by code so sldTimeMouseDragged does not seek in
        // response.
        setSkipSldTimeChanged(true);
    }

    /// <summary>
    /// Same keyframe and display update as setCurrentTime, but it leaves the slider value and the
    /// skip flag alone, because the slider itself supplied the time.
    /// </summary>
    private void setCurrentTimeFromSlider(DTime value)
    {
        double keyframespersecond = m_scenario.m_keyframespersecond;
        m_currentTime = value;
        String str = getTimeDisplayString(m_currentTime);
        m_strcurrenttime = str;
        double duration = TimeServer.DurationInSeconds(m_startTime, value);
        m_currentkeyframe = (int)(duration * keyframespersecond);
        if (m_currentkeyframe < 0)
        {
            m_currentkeyframe = 0;
        }
        m_currentCentisecondsIntoKeyframe = TimeServer.CentiSeconds(value);
    }

    private void setSkipSldTimeChanged(bool value)
    {
        m_skipSldTimeChanged = value;
    }

    /// <summary>
    /// Date and time parts are formatted separately from the Julian day and 24-hour fields, both in
    /// the scenario's display type.
    /// </summary>
    public String getTimeDisplayString(DTime dtime)
    {
        String str1 = TimeServer.JdToYmdStr(dtime.jd, m_timeDisplayType);
        String str2 = TimeServer.JdToHmsCStr(dtime.h24, m_timeDisplayType);
        String str = str1 + " " + str2;
        return str;
    }

    public void doStep()
    {
        // One unit of m_debugtimeStepUnit forward from the current time.
        DTime dtime1 = TimeServer.AdjustedTimeC(m_currentTime, 1, m_debugtimeStepUnit);
        int[] diffdtime = TimeServer.DiffTimeC(dtime1, m_stopTime);
        int diffdtimedays = diffdtime[0];
        // A leading difference of 0 or more is treated as reaching the stop time: the time is
        // clamped to the stop and a running scenario is paused.
        if (diffdtimedays >= 0)
        {
            this.setCurrentTime(m_stopTime);
            if (m_runningmode == MODE_RUNNING)
            {
                m_runningmode = MODE_PAUSED;
                m_showPlay = true;
            }
        }
        else
        {
            this.setCurrentTime(dtime1);
        }

        // Stepping never feeds a manual time step; updatemanual false makes updateModel pass dt 0
        // to the manual thing.
        bool updatemanual = false;
        StartCoroutine(updateModel(updatemanual));
    }

    public void doStepBack()
    {
        DTime dtime1 = TimeServer.AdjustedTimeC(m_currentTime, -1, m_debugtimeStepUnit);
        int[] diffdtime = TimeServer.DiffTimeC(dtime1, m_startTime);
        int diffdtimedays = diffdtime[0];
        // Only a result whose leading difference from the start is positive is kept; anything else
        // snaps to the start time.
        if (diffdtimedays > 0)
        {
            this.setCurrentTime(dtime1);
        }
        else
        {
            this.setCurrentTime(m_startTime);
        }

        bool updatemanual = false;
        StartCoroutine(updateModel(updatemanual));
    }

    /// <summary>
    /// Only sizes m_enumnodetypes to the node count; its entries keep their default value.
    /// </summary>
    private String populateEnumerations()
    {
        String retvalue = "OK";
        int numnodes = m_nodetable.size();
        m_enumnodetypes = new Nodetype[numnodes];
        return retvalue;
    }

    /// <summary>
    /// Maps each node record's type string to a NODE_ code. On the first unknown string it returns
    /// an error at once, so later entries stay 0, NODE_ROOT, and InitialiseSceneGraph stops there.
    /// </summary>
    private String populateIntNodetypes()
    {
        String retvalue = "OK";
        int numnodes = m_nodetable.size();
        m_intnodetypes = new int[numnodes];
        for(int nnode = 0; nnode < numnodes; nnode++)
        {
            NodeRecordNew noderec = m_nodetable.getNodeRecord(nnode);
            if(noderec.m_nodetype.Equals("ROOT"))
            {
                m_intnodetypes[nnode] = NODE_ROOT;
            }
            else if(noderec.m_nodetype.Equals("MODEL"))
            {
                m_intnodetypes[nnode] = NODE_MODEL;
            }
            else if(noderec.m_nodetype.Equals("RX_S"))
            {
                m_intnodetypes[nnode] = NODE_RX_S;
            }
            else if(noderec.m_nodetype.Equals("RZ"))
            {
                m_intnodetypes[nnode] = NODE_RZ;
            }
            else if(noderec.m_nodetype.Equals("RY"))
            {
                m_intnodetypes[nnode] = NODE_RY;
            }
            else if(noderec.m_nodetype.Equals("RX"))
            {
                m_intnodetypes[nnode] = NODE_RX;
            }
            else if(noderec.m_nodetype.Equals("RX_U3D_REVERSE"))
            {
                m_intnodetypes[nnode] = NODE_RX_U3D_REVERSE;
            }
            else if(noderec.m_nodetype.Equals("T"))
            {
                m_intnodetypes[nnode] = NODE_T;
            }
            else if(noderec.m_nodetype.Equals("TX"))
            {
                m_intnodetypes[nnode] = NODE_TX;
            }
            else if(noderec.m_nodetype.Equals("TY"))
            {
                m_intnodetypes[nnode] = NODE_TY;
            }
            else if(noderec.m_nodetype.Equals("TZ"))
            {
                m_intnodetypes[nnode] = NODE_TZ;
            }
            else if(noderec.m_nodetype.Equals("T_RY"))
            {
                m_intnodetypes[nnode] = NODE_T_RY;
            }
            else if (noderec.m_nodetype.Equals("T_RY_U3D_REVERSE"))
            {
                m_intnodetypes[nnode] = NODE_T_RY_U3D_REVERSE;
            }
            else if(noderec.m_nodetype.Equals("T_RY_CLOCKWISE"))
            {
                m_intnodetypes[nnode] = NODE_T_RY_CLOCKWISE;
            }
            else if(noderec.m_nodetype.Equals("T_RX"))
            {
                m_intnodetypes[nnode] = NODE_T_RX;
            }
            else if(noderec.m_nodetype.Equals("T_RZ"))
            {
                m_intnodetypes[nnode] = NODE_T_RZ;
            }
            else if(noderec.m_nodetype.Equals("T_UTM_RY_HEADING"))
            {
                m_intnodetypes[nnode] = NODE_T_UTM_RY_HEADING;
            }
            else if(noderec.m_nodetype.Equals("T_UTM_SMOKE"))
            {
                m_intnodetypes[nnode] = NODE_T_UTM_SMOKE;
            }
            else if(noderec.m_nodetype.Equals("S_SMOKE"))
            {
                m_intnodetypes[nnode] = NODE_S_SMOKE;
            }
            else if(noderec.m_nodetype.Equals("T_RY_HEADING"))
            {
                m_intnodetypes[nnode] = NODE_T_RY_HEADING;
            }
            else if(noderec.m_nodetype.Equals("S"))
            {
                m_intnodetypes[nnode] = NODE_S;
            }
            else if(noderec.m_nodetype.Equals("SX"))
            {
                m_intnodetypes[nnode] = NODE_SX;
            }
            else if(noderec.m_nodetype.Equals("SY"))
            {
                m_intnodetypes[nnode] = NODE_SY;
            }            
            else if(noderec.m_nodetype.Equals("SZ"))
            {
                m_intnodetypes[nnode] = NODE_SZ;
            }
            else
            {
                retvalue = "Error: unknown nodetype: " + noderec.m_nodetype;
                return retvalue;
            }
        }
        return retvalue;
    }

    /// <summary>
    /// Poses the scene for the current time. Fog density comes from the keyframe's visibility, then
    /// every active, non-manual, non-driven, non-action node is updated in two passes by step
    /// phase. After one frame's yield it refreshes smoke and wakes if the keyframe changed,
    /// advances the manual thing and updates viewpoints.
    /// </summary>
    private IEnumerator updateModel(bool updatemanual)
    {
        long nkf = m_currentkeyframe;//0 <= nkf < nframes
        int cs = m_currentCentisecondsIntoKeyframe;//0 <= cs < 100
        if(nkf < 0)
        {
            nkf = 0;
        }
        // Visibility comes from column 2 of the weather row of this keyframe, so the weather table
        // needs a row for every keyframe index reached.
        double visibility = m_scenario.m_stateweather[(int)nkf, 2];
        double density;
        if(m_showFog)
        {
            if(visibility <= 0.0)
            {
                density = 1000.0;
            }
            else
            {
                // Example: visibility 900 gives 1.8 / 900 = 0.002; zero or negative visibility
                // gives a dense 1000.
                density = (1.8 / visibility);
            }
        }
        else
        {
            // Fog stays switched on in RenderSettings; a tiny density makes it practically
            // invisible when the user turns fog off.
            density = 0.000001;//supposed to be zero - lose the fog
        }
        RenderSettings.fogDensity = (float)density;

        int numnodes = m_nodetable.size();
        // Phase 0 nodes of all things are updated before any phase 1 node, so a phase 1 node can
        // read results already set by phase 0 nodes of other things.
        int stepphase = 0;
        while(stepphase < 2)
        {
            for(int i = 0; i < numnodes; i++)
            {
                NodeRecordNew noderec = m_nodetable.getNodeRecord(i);

                if (!noderec.m_isactive) //ignore inactive nodes
                {
                    continue;
                }
                // Within a phase nodes are visited in table order, so a driver updates its driven
                // nodes during its own updateNode call.
                if(noderec.m_stepphase == stepphase)  //to handle stepping sequentially across all things
                {
                    String nodetype = noderec.m_nodetype;
                    m_currentnode = noderec;
                    // Manual nodes are skipped except during the first update from
                    // InitialiseSceneGraph; at other times the manual thing positions them below.
                    if(!m_isinitialisingModel)
                    {
                        if(noderec.m_ismanualnode)
                        {
                            continue;
                        }
                    }
                    // Driven nodes are set only from their driver's result in updateNode, never
                    // from keyframes.
                    if(noderec.m_isdriven)
                    {
                        continue;
                    }
                    m_currentnodeid = noderec.m_id;
                    bool hasActions = noderec.m_hasactions;
                    int nnode = m_currentnodeid;
                    KeyFrame kf = m_keyframes[(int)nkf];

                    // Nodes with actions are not posed by this method.
                    if(hasActions)
                    {
                        continue;//ignore all action nodes in this method
                    }
                    else
                    { //do the non-action nodes here
                        int intnodetype = m_intnodetypes[i];
                        // Index i and m_currentnodeid both identify the node here; updateNode uses
                        // i for tables and the node methods use m_currentnodeid.
                        updateNode(intnodetype, i); //do the translations and rotations in Unity itself

                    }
                }
            }
            stepphase++;
        }

        // Code after this yield runs on the next frame. Update may have started another
        // updateModel in between, so the fields read below hold that frame's values, while nkf
        // keeps the keyframe this call started with.
        yield return null;

        // Smoke and wake parameters change only per keyframe, so they are refreshed only when the
        // keyframe index changes.
        if(m_nkf_prev != nkf)
        {
            m_nkf_prev = nkf;
            if(m_showSmoke)
            {
                this.updateSmoke();
            }
            if(m_showWake)
            {
                this.updateWakes();
            }
        }
        // The manual thing is advanced by dt, measured in keyframes and hundredths since the
        // previous manual update.
        if(m_manualcontrolused)
        {
            double dt;
            if(updatemanual)
            {
                long dframenumber = m_currentkeyframe - m_lastkeyframe;
                int dcentisecs = m_currentCentisecondsIntoKeyframe - m_lastCentisecondsIntoKeyframe;

                // Borrows one keyframe when the centiseconds wrapped. Example: from keyframe 5, 90
                // cs to keyframe 6, 10 cs gives −80 → 20 cs and 0 frames, so dt is 0.2.
                if(dcentisecs < 0)
                {
                    dcentisecs = dcentisecs + 100;
                    dframenumber = dframenumber - 1;
                }

                m_lastkeyframe = m_currentkeyframe;
                m_lastCentisecondsIntoKeyframe = m_currentCentisecondsIntoKeyframe;
                dt = dframenumber + dcentisecs / 100.0;
                // dt is kept only between 0 and 0.1; larger steps such as seeks or slow frames,
                // and negative ones, become 0, so the manual thing does not jump. Example: from 6,
                // 5 cs to 6, 12 cs gives 0.07, which is kept.
                if(dt > 0.1)
                {
                    dt = 0;
                }
                else if(dt < 0)
                {
                    dt = 0;
                }
            }
            else
            {
                dt = 0.0;
            }

            Thing thing = m_manuallycontrolledthing;
            double tcs = m_currentCentisecondsIntoKeyframe / 100.0;

            // The manual thing writes its own node transforms and vectors, using the current
            // keyframe and fraction 0 to 0.99.
            thing.updateManualNodes(m_nodetable, m_p3Dnodes, m_v3dnode_T, m_v3dnode_S, dt, m_currentkeyframe, tcs);
        }
        // Viewpoints are updated last so they use this frame's thing headings.
        this.updateViewpoints();
    } 

    /// <summary>
    /// Keeps dynamic viewpoints at a fixed world heading while follow-heading is off: for each such
    /// viewpoint it subtracts the thing's current heading from the viewpoint's world heading and
    /// rotates the viewpoint's Y-rotation object by the difference plus 90.
    /// </summary>
    public void updateViewpoints()
    {

        int nkf = (int)m_currentkeyframe;
        int cs = m_currentCentisecondsIntoKeyframe;
        double tcs = cs / 100.0;

        // With follow-heading on, the viewpoints keep their local heading and turn with the thing,
        // so there is nothing to do.
        if(m_followHeading)
        {
            return;
        }
        for(int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[ithing];
            if(m_dynamicTypes.Contains(thing.m_itype)) //only these types have viewpointdynamics attributes
            {
                for(int ivptry = 0; ivptry < thing.m_viewpointdynamics.Count; ivptry++)
                {
                    ViewpointDynamic viewpointdynamic = thing.m_viewpointdynamics[ivptry];

                    // The heading is read from the thing's T_UTM_RY_HEADING node, the node that
                    // places the thing in the world.
                    int nnodeh = thing.m_nnode_T_UTM_RY_HEADING;
                    double thingheading;
                    NodeRecordNew noderecord = m_nodetable.getNodeRecord(nnodeh);
                    if(!noderecord.m_ismanualnode)
                    {
                        int nframes = m_scenario.m_keyframes.Count;
                        KeyFrame kf1 = m_keyframes[(int)m_currentkeyframe];
                        double rotation1 = kf1.m_nodes[nnodeh, KeyFrame.HEADING];
                        // Between keyframes the heading is interpolated the short way round by
                        // getInterpHeading; the last keyframe has no successor and its heading is
                        // used as is.
                        if(m_currentkeyframe < nframes - 1)
                        {
                            KeyFrame kf2 = m_keyframes[(int)m_currentkeyframe + 1];
                            double rotation2 = kf2.m_nodes[nnodeh, KeyFrame.HEADING];
                            thingheading = getInterpHeading(rotation1, rotation2, tcs);
                        }
                        else
                        {
                            thingheading = rotation1;
                        }
                    }
                    else
                    {
                        // For a manual node the heading comes from index 3 of the thing's manual
                        // state.
                        double[] manualvalues = noderecord.m_thing.m_statevmanual;
                        thingheading = manualvalues[3];
                    }
                    double worldHeading = viewpointdynamic.m_worldHeading;
                    // Example: world heading 45 and thing heading 30 give a local heading of 15,
                    // applied below as a Y rotation of 105.
                    double localHeading = worldHeading - thingheading;
                    viewpointdynamic.m_localHeading = localHeading;
                    GameObject viewpointry = viewpointdynamic.m_gameobjectvptry;
                    double heading = localHeading + 90;
                    viewpointry.transform.localRotation = Quaternion.Euler(0f, (float)heading, 0f);
                }
            }
        }
    }

    public void updateSmoke()
    {
        //for each moving thing in scenario using lists to access each one

        int ikeyframe = (int)m_currentkeyframe;
        // Wind speed and direction come from this keyframe's weather row; every funnel in the
        // scenario gets the same wind.
        double windspeed = m_scenario.m_stateweather[ikeyframe, Thing.WEATHER_WIND_SPEED];//in kts from simulation
        double windheading = m_scenario.m_stateweather[ikeyframe, Thing.WEATHER_WIND_DIRECTION];

        for(int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[ithing];
            if(thing.m_itype == Thing.ORIGINAL_ITYPE_SIDEWHEELER || thing.m_itype == Thing.ORIGINAL_ITYPE_STERNWHEELER)
            {
                ThingNavalViewer thingnaval = (ThingNavalViewer)thing;

                for(int j = 0; j < thingnaval.m_funnelsmokeposcoords.Length; j++)
                {
                    GameObject go = thingnaval.m_gameobjectfunnelsmoke[j];
                    // Knots are converted to metres per second with Utilities' factor before being
                    // passed to the particle update.
                    double vwind = windspeed * Utilities.METRES_PER_SECOND_PER_KNOT;

                    UtilitiesParticles.updateFunnelSmokeParticles(go, (float)vwind, (float)windheading);
                }
            }
            else if(thing.m_itype == Thing.ORIGINAL_ITYPE_LOCOMOTIVE)
            {
                ThingLocomotiveViewer thingloco = (ThingLocomotiveViewer)thing;

                for(int j = 0; j < thingloco.m_chimneysmokeposcoords.Length; j++)
                {
                    GameObject go = thingloco.m_gameobjectchimneysmoke[j];
                    double vwind = windspeed * Utilities.METRES_PER_SECOND_PER_KNOT;

                    UtilitiesParticles.updateFunnelSmokeParticles(go, (float)vwind, (float)windheading);
                }
            }
        }
    }

    /// <summary>
    /// Updates wake particles of ship-type things from their speed at the current keyframe: bow
    /// front, boundary layer and, for paddle steamers, paddle splashes.
    /// </summary>
    public void updateWakes()
    {
        //for each moving thing in scenario using lists to access each one
        int nkf = (int)this.m_currentkeyframe;
        for(int ithing = 0; ithing < m_scenario.m_thingtable.m_things.Count; ithing++)
        {
            Thing thing = m_scenario.m_thingtable.m_things[ithing];
            if(m_shipTypes.Contains(thing.m_itype))
            {
                ThingNavalViewer thingnaval = (ThingNavalViewer)thing;
                int nnodeh = thingnaval.m_nnode_T_UTM_RY_HEADING;
                double thingspeed;
                // The manual thing's speed is index 9 of its manual state; any other ship uses the
                // SPEED column of its heading node in the current keyframe.
                if(thingnaval == m_manuallycontrolledthing)
                {
                    thingspeed = thingnaval.m_statevmanual[9];
                }
                else
                {
                    thingspeed = m_scenario.m_keyframes[nkf].m_nodes[nnodeh, SPEED];
                }


                GameObject wake1 = thingnaval.m_gameobjectwake[thingnaval.WAKE_BOWWAVEFRONT1];
                // A null bow slot means attachWakeToThings gave the thing no wake, so the rest is
                // skipped as well.
                if(wake1 == null)
                {
                    continue;
                }

                UtilitiesParticles.updateBowFrontParticles(wake1, (float)thingspeed);

                switch (thing.m_itype)
                {
                    case Thing.ORIGINAL_ITYPE_SAILSHIP:
                        break;
                    case Thing.ORIGINAL_ITYPE_STERNWHEELER:
                        break;
                    case Thing.ORIGINAL_ITYPE_SIDEWHEELER:
                        break;
                }
                GameObject go = thingnaval.m_gameobjectwake[thingnaval.WAKE_BOUNDARYLAYER];
                UtilitiesParticles.updateBoundaryLayerParticles(go, (float)thingspeed, thing.m_itype);

                if(thing.m_itype == Thing.ORIGINAL_ITYPE_SIDEWHEELER)
                {
                    ThingSideWheelerPaddleSteamerViewer thingsw = (ThingSideWheelerPaddleSteamerViewer)thing;
                    GameObject go1 = thingsw.m_gameobjectwake[thingsw.WAKE_PADDLEWAKEPORT];
                    UtilitiesParticles.updatePaddleSplashParticles(go1, (float)thingspeed);
                    GameObject go2 = thingsw.m_gameobjectwake[thingsw.WAKE_PADDLEWAKESTAR];
                    UtilitiesParticles.updatePaddleSplashParticles(go2, (float)thingspeed);
                }

                if(thing.m_itype == Thing.ORIGINAL_ITYPE_STERNWHEELER)
                {
                    ThingSternWheelerPaddleSteamerViewer thingsw = (ThingSternWheelerPaddleSteamerViewer)thing;
                    GameObject go1 = thingsw.m_gameobjectwake[thingsw.WAKE_PADDLEWAKE];
                    UtilitiesParticles.updatePaddleSplashParticles(go1, (float)thingspeed);
                }
            }
        }
    }

    /// <summary>
    /// Applies one non-driven node by its type code, then passes the returned value to each node it
    /// drives. resultmethod holds a rotation for RX and RZ nodes, a speed for scale nodes and one
    /// coordinate for TX, TY and TZ; it stays 0 for types that return nothing.
    /// </summary>
    private void updateNode(int intnodetype, int i)
    {
        double resultmethod = 0.0;
        switch(intnodetype)
        {
            case NODE_ROOT:
                node_root();
                break;
            case NODE_T_UTM_RY_HEADING:
                node_t_utm_ry_heading();
                break;
            // Smoke placement nodes are not moved here.
            case NODE_T_UTM_SMOKE:
            case NODE_S_SMOKE:
                break;
            case NODE_T_RY_HEADING:
                node_t_ry_heading();
                break;
            case NODE_RZ:
                resultmethod = node_rz();
                break;
            case NODE_RY:
                node_ry();
                break;
            case NODE_RX:
                resultmethod = node_rx();
                break;
            case NODE_RX_U3D_REVERSE:
                resultmethod = node_rx_u3d_reverse();
                break;
            case NODE_RX_S:
                node_rx_s();
                break;
            case NODE_S:
                resultmethod = node_s();
                break;
            case NODE_SX:
                resultmethod = node_sx();
                break;
            case NODE_SY:
                resultmethod = node_sy();
                break;
            case NODE_SZ:
                resultmethod = node_sz();
                break;
            case NODE_MODEL:
                node_model();
                break;
            case NODE_T_RX:
                node_t_rx();
                break;
            case NODE_T_RZ:
                node_t_rz();
                break;
            case NODE_T:
                double[] resultarr = node_t();
                //doubles3 contains the positions
                break;
            case NODE_TX:
                // TX, TY and TZ nodes all set the full position; only the driver value differs.
                resultmethod = node_t(0); //only 1st result stored and all are stored in m_x, m_y, m_z
                break;
            case NODE_TY:
                resultmethod = node_t(1);
                break;
            case NODE_TZ:
                resultmethod = node_t(2);
                break;
            case NODE_T_RY:
                node_t_ry();
                break;
            case NODE_T_RY_CLOCKWISE:
                node_t_ry_clockwise();
                break;
            case NODE_T_RY_U3D_REVERSE:
                node_t_ry_u3d_reverse();
                break;
        }
        NodeRecordNew noderec = m_nodetable.m_noderecords[i];
        // Driven nodes are identified by the driver's list; each driven record supplies its
        // function type and parameters.
        if(noderec.m_isdriver)
        {
            for(int j = 0; j < noderec.m_drivennodes.Length; ++j)
            {
                int nnode = noderec.m_drivennodes[j];
                NodeRecordNew noderecx = m_nodetable.m_noderecords[nnode];
                String functiontype = noderecx.m_drivenfunctiontype;
                double[] parameters = noderecx.m_drivenparameters;

                // Only RX, RZ, SX and S driven nodes respond; a driven node of any other type is
                // left unchanged.
                int dnodetype = m_intnodetypes[nnode];
                switch(dnodetype)
                {
                    case NODE_RX:
                        driven_node_rx(nnode, resultmethod, functiontype, parameters);
                        break;

                    case NODE_RZ:
                        driven_node_rz(nnode, resultmethod, functiontype, parameters);
                        break;
                    case NODE_SX:
                        driven_node_sx(nnode, resultmethod, functiontype, parameters);
                        break;
                    case NODE_S:
                        driven_node_s(nnode, resultmethod, functiontype, parameters);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The instant_ setters pose a node directly from given values, bypassing keyframes; they are
    /// public for callers outside this class. Angles are in degrees.
    /// </summary>
    public void instant_node_rx(int nodenum, double rotdeg)
    {
        GameObject go = this.m_p3Dnodes[nodenum];
        go.transform.localRotation = Quaternion.Euler((float)rotdeg, 0f, 0f); //axis is X
    }

    public void instant_node_rx_s(int nodenum, double rotx, double sx , double sy, double sz)
    {
        GameObject go = this.m_p3Dnodes[nodenum];
        // Like node_rx_s, the X rotation is applied negated.
        go.transform.localRotation = Quaternion.Euler(-(float)rotx, 0f, 0f); //axis is X
        Vector3 vector = m_v3dnode_S[nodenum];
        vector.x = (float)sx;
        vector.y = (float)sy;
        vector.z = (float)sz;
        go.transform.localScale = vector;
    }

    public void instant_node_rz(int nodenum, double rotdeg)
    {
        GameObject go = this.m_p3Dnodes[nodenum];
        go.transform.localRotation = Quaternion.Euler(0f, 0f, (float)rotdeg); //axis is Z
    }

    public void instant_node_ry(int nodenum, double rotdeg)
    {
        GameObject go = this.m_p3Dnodes[nodenum];
        go.transform.localRotation = Quaternion.Euler(0f, (float)rotdeg, 0f); //axis is Y
    }

    /// <summary>
    /// Negated Y rotation, matching node_ry and the U3D_REVERSE nodes.
    /// </summary>
    public void instant_node_ry_u3d_reverse(int nodenum, double rotdeg)
    {
        GameObject go = this.m_p3Dnodes[nodenum];
        go.transform.localRotation = Quaternion.Euler(0f, -(float)rotdeg, 0f); //axis is Y
    }

    /// <summary>
    /// Position is local to the parent node, with coordinates used as given; no axis is flipped
    /// here.
    /// </summary>
    public void instant_node_t_ry(int nodenum, double tx, double ty, double tz, double rotdeg)
    {
        GameObject go = this.m_p3Dnodes[nodenum];
        Vector3 vector = m_v3dnode_T[nodenum];
        vector.x = (float)tx;
        vector.y = (float)ty;
        vector.z = (float)tz;
        go.transform.localPosition = vector;
        go.transform.localRotation = Quaternion.Euler(0f, (float)rotdeg, 0f); //axis is Y
    }

    public void instant_node_t_ry_u3d_reverse(int nodenum, double tx, double ty, double tz, double rotdeg)
    {
        GameObject go = this.m_p3Dnodes[nodenum];
        Vector3 vector = m_v3dnode_T[nodenum];
        vector.x = (float)tx;
        vector.y = (float)ty;
        vector.z = (float)tz;
        go.transform.localPosition = vector;
        go.transform.localRotation = Quaternion.Euler(0f, -(float)rotdeg, 0f); //axis is Y
    }

    public void instant_node_t_utm_ry_heading(int nodenum, double tx, double ty, double tz, double roth)
    {
        GameObject go = this.m_p3Dnodes[nodenum];
        Vector3 vector = m_v3dnode_T[nodenum];
        vector.x = (float)tx;
        vector.y = (float)ty;
        vector.z = (float)tz;
        // Unlike the other setters, this sets the world position, as node_t_utm_ry_heading does.
        go.transform.position = vector;
        go.transform.localRotation = Quaternion.Euler(0f, (float)roth, 0f); //axis is Y
    }

    // driven nodes
    public void driven_node_rx(int nodenum, double value, String functiontype, double[] parameters)
    {
        // Sets an X rotation derived from the driver's value. "reciprocal" uses parameters as two
        // lengths and an offset; "reciprocal_connrod" takes the crank geometry from
        // Utilities3DLoco; "linear" multiplies by a scale. Any other function type leaves the
        // rotation 0.
        double rotation = 0.0;
        double restrot = 0.0;
        if(functiontype.Equals("reciprocal"))
        {
            double s1 = parameters[0];
            double s2 = parameters[1];
            // The offset is negated before use, then added to the input angle.
            double offset = -parameters[2];
            value = offset + value;
            // Example: s1 1, s2 4, offset parameter 30 and input 120: the angle becomes 90,
            // asin(0.25) ≈ 14.48°, and the result is −14.48 − 90 − 30 = −134.48°. The sine ratio
            // must stay within −1 to 1; outside it Math.Asin gives NaN.
            rotation = Math.Asin(s1 * Math.Sin(value * Math.PI / 180) / s2);
            double rotationdeg = rotation * 180 / Math.PI;
            restrot = -rotationdeg - value + offset;
        }
        else if(functiontype.Equals("reciprocal_connrod"))
        {
            // Parameters are c, r, the phase angle as an integer and a phase offset.
            double c = parameters[0];
            double r = parameters[1];
            int pcdangle = (int)parameters[2];
            double pcdangleoffset = parameters[3];
            double inputangle = Utilities.PIOVER180 * value;
            double[] abr = Utilities3DLoco.getCrankAlphaBetaRot(c, r, pcdangle, pcdangleoffset, inputangle);
            // Entry 2 of the crank result is used directly as the rotation.
            restrot = abr[2];
        }
        else if(functiontype.Equals("linear"))
        {
            // Example: scale 0.5 and input 40 give 20°.
            double scalefactor = parameters[0];
            restrot = scalefactor * value;
        }
        GameObject go = this.m_p3Dnodes[nodenum];
        go.transform.localRotation = Quaternion.Euler((float)restrot, 0f, 0f); //axis is X
    }

    /// <summary>
    /// Variant of driven_node_rx with only the reciprocal and linear branches; here the offset is
    /// added with its given sign and the applied angle is logged.
    /// </summary>
    public void driven_node_rx_from_Java(int nodenum, double value, String functiontype, double[] parameters)
    {
        double rotation = 0.0;
        double restrot = 0.0;
        if(functiontype.Equals("reciprocal"))
        {
            double s1 = parameters[0];
            double s2 = parameters[1];
            double offset = parameters[2];
            value = offset + value;
            rotation = Math.Asin(s1 * Math.Sin(value * Math.PI / 180) / s2);
            double rotationdeg = rotation * 180 / Math.PI;
            restrot = -rotationdeg - value + offset;
        }
        else if(functiontype.Equals("linear"))
        {
            double scalefactor = parameters[0];
            restrot = scalefactor * value;
        }
        GameObject go = this.m_p3Dnodes[nodenum];
        go.transform.localRotation = Quaternion.Euler((float)restrot, 0f, 0f); //axis is X
        DebugNodePrintLn("Applying driven node " + nodenum + " RX:  rotx = " + restrot);
    }

    /// <summary>
    /// Sets a Z rotation from the driver's value: gaff and boom angles from a sail geometry, a
    /// crosshead angle from crank geometry, or a linear scale with its sign reversed. An unknown
    /// function type leaves the rotation 0.
    /// </summary>
    public void driven_node_rz(int nodenum, double value, String functiontype, double[] parameters)
    {
        double restrot = 0.0;
        if(functiontype.Equals("rotategaffforgaffsail") || functiontype.Equals("rotateboomforgaffsail"))
        {
            double k1 = parameters[0];
            double length = parameters[1];
            double offset = parameters[2];
            double tanalpha = Math.Tan(k1 * Math.PI / 180);
            // tan β = value / length × tan(k1°). Example: k1 45, length 10 and value 5 give tan β
            // 0.5, β ≈ 26.57°, plus the offset.
            double tanbeta = value / length * tanalpha;
            double beta = Math.Atan(tanbeta);
            double betadeg = beta * 180 / Math.PI;
            restrot = offset + betadeg;
        }
        else if(functiontype.Equals("reciprocal_crosshead"))
        {
            double c = parameters[0];
            double r = parameters[1];
            int pcdangle = (int)parameters[2];
            double pcdangleoffset = parameters[3];
            // The driver's value is taken in degrees and converted to radians for the crank
            // calculation.
            double inputangle = value * Math.PI / 180;
            double[] abr = Utilities3DLoco.getCrankAlphaBetaRot(c, r, pcdangle, pcdangleoffset, inputangle);
            // Entry 0 of the crank result is in radians; phase angles 90 and 180 use it as is, 0
            // and 270 negated.
            if(pcdangle == 90)
            {
                restrot = abr[0] * 180 / Math.PI;
            }
            else if(pcdangle == 180)
            {
                restrot = abr[0] * 180 / Math.PI;
            }
            else if(pcdangle == 0)
            {
                restrot = -abr[0] * 180 / Math.PI;
            }
            else if(pcdangle == 270)
            {
                restrot = -abr[0] * 180 / Math.PI;
            }
            else
            {
                // Any other phase angle is reported and contributes 0 before the 180° offset.
                ErrorReporter.report("Need to handle all phass angles for crosshead");
            }
            // Every crosshead angle is shifted by 180°.
            restrot = restrot + 180;
        }
        else if(functiontype.Equals("linear"))
        {
            // Example: scale 2 and input 15 give −30°.
            double scalefactor = parameters[0];
            restrot = -scalefactor * value;
        }
        GameObject go = this.m_p3Dnodes[nodenum];
        go.transform.localRotation = Quaternion.Euler(0f, 0f, (float)restrot); //axis is Z
        DebugNodePrintLn("Applying driven node " + nodenum + " RZ:  rotz = " + restrot);
    }

    /// <summary>
    /// Shows or hides a node by scaling it to full size or to zero. "GTE" shows it when the
    /// driver's value is 0 or more, "LT" when it is negative; any other function type leaves it at
    /// full size.
    /// </summary>
    public void driven_node_s(int nodenum, double value, String functiontype, double[] parameters)
    {
        double sx = 1;
        double sy = 1;
        double sz = 1;
        if(functiontype.Equals("GTE"))
        {
            double val1 = parameters[0];
            if(value >= 0)
            {
                sx = 1;
                sy = 1;
                sz = 1;
            }
            else
            {
                sx = 0;
                sy = 0;
                sz = 0;
            }
        }
        else if(functiontype.Equals("LT"))
        {
            double val1 = parameters[0];
            if(value < 0)
            {
                sx = 1;
                sy = 1;
                sz = 1;
            }
            else
            {
                sx = 0;
                sy = 0;
                sz = 0;
            }
        }
        // A scale of 0 collapses the node and all its children, which hides them without
        // deactivating them.
        GameObject go = this.m_p3Dnodes[nodenum];
        go.transform.localScale = new Vector3((float)sx, (float)sy, (float)sz);
        DebugNodePrintLn("Applying node " + nodenum + " S: " + sx + ", " + sy + ", " + sz);
    }

    /// <summary>
    /// Scales a node along X from the driver's value while Y and Z stay 1. Example: value 3 with
    /// scale parameter 6 gives 0.5; any other function type leaves X at 0, collapsing the node.
    /// </summary>
    public void driven_node_sx(int nodenum, double value, String functiontype, double[] parameters)
    {
        double sx = 0;
        double sy = 1;
        double sz = 1;
        if(functiontype.Equals("lineargaffsail"))
        {
            double scale1 = parameters[0];
            sx = value / scale1;
        }
        GameObject go = this.m_p3Dnodes[nodenum];
        go.transform.localScale = new Vector3((float)sx, (float)sy, (float)sz);
        DebugNodePrintLn("Applying node " + nodenum + " S: " + sx + ", " + sy + ", " + sz);
    }

    private void node_model()
    {
        DebugNodePrintLn("Applying node " + m_currentnodeid + " MODEL");
    }

    private void node_root()
    {
        int nnode = m_currentnodeid;
        DebugNodePrintLn("Applying node " + nnode + "- ROOT");
    }

    /// <summary>
    /// Rotates about X using getInterpRot, which takes its direction from the SPEED column, and
    /// returns the angle so driven nodes can follow.
    /// </summary>
    private double node_rx()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameInterpR(nnode, cs, nkf);

        GameObject go = this.m_p3Dnodes[nnode];
        go.transform.localRotation = Quaternion.Euler((float)m_rot, 0f, 0f); //axis is X
        DebugNodePrintLn("Applying node " + nnode + " RX:  rotx = " + m_rot);
        return m_rot;
    }

    /// <summary>
    /// The stored m_rot is negated, so both the transform and any driven nodes get the reversed
    /// angle.
    /// </summary>
    private double node_rx_u3d_reverse()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameInterpR(nnode, cs, nkf);
        m_rot = -m_rot;  //reverse the rotation
        GameObject go = this.m_p3Dnodes[nnode];
        go.transform.localRotation = Quaternion.Euler((float)m_rot, 0f, 0f); //axis is X
        DebugNodePrintLn("Applying node " + nnode + " RX_U3D_REVERSE:  rotx = " + m_rot);
        return m_rot;
    }

    /// <summary>
    /// Applies a negated X rotation and a scale, both interpolated linearly between the current and
    /// next keyframe. Example: cs 25 with sx going from 1 to 2 gives 1.25.
    /// </summary>
    private void node_rx_s()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        // GetFrameR fills m_nr1, m_nr2 and m_rot, which the lines below read.
        GetFrameR(nnode, cs, nkf);
        double sx1 = m_nr1[SX];
        double sy1 = m_nr1[SY];
        double sz1 = m_nr1[SZ];
        double sx2 = m_nr2[SX];
        double sy2 = m_nr2[SY];
        double sz2 = m_nr2[SZ];
        double sx = sx1 + ((sx2 - sx1) * cs) / 100;
        double sy = sy1 + ((sy2 - sy1) * cs) / 100;
        double sz = sz1 + ((sz2 - sz1) * cs) / 100;
        GameObject go = this.m_p3Dnodes[nnode];
        go.transform.localRotation = Quaternion.Euler(-(float)m_rot, 0f, 0f); //axis is X
        Vector3 vector = m_v3dnode_S[nnode];
        vector.x = (float) sx;
        vector.y = (float) sy;
        vector.z = (float) sz;
        go.transform.localScale = vector;
        DebugNodePrintLn("Applying node " + nnode + " RX_S: " + sx + ", " + sy + ", " + sz + " rotx = " + m_rot);
    }

    /// <summary>
    /// Y rotation interpolated linearly without wrap handling, applied negated.
    /// </summary>
    private void node_ry()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameR(nnode, cs, nkf);
        GameObject go = this.m_p3Dnodes[nnode];
        go.transform.localRotation = Quaternion.Euler(0f, -(float)m_rot, 0f); //axis is Y
        DebugNodePrintLn("Applying node " + nnode + " RY:  roty = " + m_rot);
    }

    private void node_ry_heading()
    {
        DebugNodePrintLn("node_ry_heading is empty");
    }
    
    /// <summary>
    /// Z rotation interpolated linearly between keyframes; returned so driven nodes can follow.
    /// </summary>
    private double node_rz()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameR(nnode, cs, nkf);
        GameObject go = this.m_p3Dnodes[nnode];
        go.transform.localRotation = Quaternion.Euler(0f, 0f, (float)m_rot); //axis is Z
        DebugNodePrintLn("Applying node " + nnode + " RZ:  rotz = " + m_rot);
        return m_rot;
    }

    private void node_rz_s()
    {
        DebugNodePrintLn("node_rz_s is empty");
    }

    /// <summary>
    /// Sets the scale interpolated between keyframes and returns the mean SPEED of the two
    /// keyframes, whatever cs is. Example: speeds 4 and 6 give 5; a driven GTE or LT node then
    /// shows or hides on its sign.
    /// </summary>
    private double node_s()
    {
        double result = 0;
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int ng;
        int nnode = m_currentnodeid; //the node number
        for(int i = 0; i < KeyFrame.NUMDOUBLES; i++)
        {
            m_nr1[i] = m_keyframes[nkf].m_nodes[nnode, i];
        }
        // The last keyframe is paired with itself, so the scale holds at the end.
        if(nkf < m_keyframes.Count - 1)
        {
            ng = nkf + 1;
        }
        else
        {
            ng = nkf;
        }

        for(int i = 0; i < KeyFrame.NUMDOUBLES; i++)
        {
            m_nr2[i] = m_keyframes[ng].m_nodes[nnode, i];
        }
        double sx1 = m_nr1[SX];
        double sy1 = m_nr1[SY];
        double sz1 = m_nr1[SZ];
        double sx2 = m_nr2[SX];
        double sy2 = m_nr2[SY];
        double sz2 = m_nr2[SZ];
        double sx = sx1 + ((sx2 - sx1) * cs / 100);
        double sy = sy1 + ((sy2 - sy1) * cs / 100);
        double sz = sz1 + ((sz2 - sz1) * cs / 100);
        double s1 = m_nr1[SPEED];
        double s2 = m_nr2[SPEED];
        double speed = 0.5 * (s1 + s2);
        result = speed;//speed can be 0 so return that value
        GameObject go = this.m_p3Dnodes[nnode];
        go.transform.localScale = new Vector3((float)sx, (float)sy, (float)sz);
        DebugNodePrintLn("Applying node " + nnode + " S: " + sx + ", " + sy + ", " + sz);
        return result;
     }

    /// <summary>
    /// SX, SY and SZ nodes all set the full three-axis scale through node_s and return its speed.
    /// </summary>
    private double node_sx()
    {
        double result = node_s(); //get speed here
        return result;
    }

    private double node_sy()
    {
        double result = node_s(); //get speed here
        return result;
    }

    private double node_sz()
    {
        double result = node_s(); //get speed here
        return result;
    }

    /// <summary>
    /// Shared buffer returned by node_t; each call overwrites it, so callers must copy values they
    /// keep.
    /// </summary>
    double[] m_doubles3 = new double[3];
    double m_x;
    double m_y;
    double m_z;

    /// <summary>
    /// Sets the local position interpolated between keyframes and returns the shared three-value
    /// buffer.
    /// </summary>
    private double[] node_t()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameTs(nnode, cs, nkf);

        double tx = m_x;
        double ty = m_y;
        // Keyframe Z is negated to fit Unity's axes; every T node except the UTM one does the
        // same.
        double tz = -m_z; //for Unity
        GameObject go = this.m_p3Dnodes[nnode];
        Vector3 vector = m_v3dnode_T[nnode];
        vector.x = (float)tx;
        vector.y = (float)ty;
        vector.z = (float)tz;
        go.transform.localPosition = vector;
        DebugNodePrintLn("Applying node " + nnode + " T: " + tx + ", " + ty + ", " + tz);
        m_doubles3[0] = tx;
        m_doubles3[1] = ty;
        m_doubles3[2] = tz;
        return m_doubles3;
    }

    /// <summary>
    /// Same as node_t but returns one coordinate after the Z flip: 0 for x, 1 for y, 2 for the
    /// negated z.
    /// </summary>
    private double node_t(int pos)
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameTs(nnode, cs, nkf);

        double tx = m_x;
        double ty = m_y;
        double tz = -m_z; //for Unity
        GameObject go = this.m_p3Dnodes[nnode];
        Vector3 vector = m_v3dnode_T[nnode];
        vector.x = (float)tx;
        vector.y = (float)ty;
        vector.z = (float)tz;
        go.transform.localPosition = vector;
        DebugNodePrintLn("Applying node " + nnode + " T: " + tx + ", " + ty + ", " + tz);
        m_doubles3[0] = tx;
        m_doubles3[1] = ty;
        m_doubles3[2] = tz;
        return m_doubles3[pos];
    }

    /// <summary>
    /// Position as in node_t plus an X rotation interpolated linearly, without wrap handling.
    /// </summary>
    private void node_t_rx()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameTs(nnode, cs, nkf);

        double tx = m_x;
        double ty = m_y;
        double tz = -m_z; //for Unity
        double rot1 = m_nr1[ROT];
        double rot2 = m_nr2[ROT];
        double rot = rot1 + ((rot2 - rot1) * cs) / 100;

        GameObject go = this.m_p3Dnodes[nnode];
        go.transform.localPosition = new Vector3((float)tx, (float)ty, (float)tz);
        go.transform.localRotation = Quaternion.Euler((float)rot, 0f, 0f); //axis is X
        DebugNodePrintLn("Applying node " + nnode + " T_RX: " + tx + ", " + ty + ", " + tz + " rotx = " + rot);
    }

    /// <summary>
    /// Position plus a Y rotation interpolated the short way round between keyframes.
    /// </summary>
    private void node_t_ry()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameTs(nnode, cs, nkf);

        double tx = m_x;
        double ty = m_y;
        double tz = -m_z; //for Unity
        double rot1 = m_nr1[ROT];
        double rot2 = m_nr2[ROT];
        double rot1a = rot1;
        double rot2a = rot2;
        // When the two angles are more than 180° apart, the smaller is raised by 360 so
        // interpolation crosses 0. Example: 350 to 10 raises 10 to 370; at cs 75 the angle is 365,
        // brought back to 5 below.
        if(rot2a - rot1a > 180)
        {
            rot1a = rot1a + 360;
        }
        else if(rot1a - rot2a > 180)
        {
            rot2a = rot2a + 360;
        }

        double rot = rot1a + ((rot2a - rot1a) * cs) / 100;
        // Only one correction is made in each direction, which is enough for inputs from 0 to 360.
        if(rot < 0)
        {
            rot = rot + 360;
        }
        else if(rot > 360)
        {
            rot = rot - 360;
        }

        GameObject go = this.m_p3Dnodes[nnode];
        Vector3 vector = m_v3dnode_T[nnode];
        vector.x = (float)tx;
        vector.y = (float)ty;
        vector.z = (float)tz;
        go.transform.localPosition = vector;
        go.transform.localRotation = Quaternion.Euler(0f, (float)rot, 0f); //axis is Y
    }

    /// <summary>
    /// Same as node_t_ry, with the final Y rotation applied negated.
    /// </summary>
    private void node_t_ry_u3d_reverse()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;

        GetFrameTs(nnode, cs, nkf);

        double tx = m_x;
        double ty = m_y;
        double tz = -m_z; //for Unity
        double rot1 = m_nr1[ROT];
        double rot2 = m_nr2[ROT];
        double rot1a = rot1;
        double rot2a = rot2;
        if(rot2a - rot1a > 180)
        {
            rot1a = rot1a + 360;
        }
        else if(rot1a - rot2a > 180)
        {
            rot2a = rot2a + 360;
        }

        double rot = rot1a + ((rot2a - rot1a) * cs) / 100;
        if(rot < 0)
        {
            rot = rot + 360;
        }
        else if(rot > 360)
        {
            rot = rot - 360;
        }

        GameObject go = this.m_p3Dnodes[nnode];
        Vector3 vector = m_v3dnode_T[nnode];
        vector.x = (float)tx;
        vector.y = (float)ty;
        vector.z = (float)tz;
        go.transform.localPosition = vector;
        go.transform.localRotation = Quaternion.Euler(0f, -(float)rot, 0f); //axis is Y
    }

    private void node_t_ry_clockwise()
    {
        DebugNodePrintLn("node_t_ry_clockwise is empty");
    }

    /// <summary>
    /// Applies the interpolated position and a Y rotation of heading − 90, using the same wrap
    /// handling as node_t_ry. Example: heading 90 gives a rotation of 0.
    /// </summary>
    private void node_t_ry_heading()
    {
        DebugNodePrintLn("node_t_ry_heading is empty");
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameTs(nnode, cs, nkf);

        double tx = m_x;
        double ty = m_y;
        double tz = -m_z; //for Unity
        double rot1 = m_nr1[ROT];
        double rot2 = m_nr2[ROT];

        double rot1a = rot1;
        double rot2a = rot2;
        if(rot2a - rot1a > 180)
        {
            rot1a = rot1a + 360;
        }
        else if(rot1a - rot2a > 180)
        {
            rot2a = rot2a + 360;
        }

        double rot = rot1a + ((rot2a - rot1a) * cs) / 100;
        if(rot < 0)
        {
            rot = rot + 360;
        }
        else if(rot > 360)
        {
            rot = rot - 360;
        }
        double rot3 = rot - 90;

        GameObject go = this.m_p3Dnodes[nnode];
        go.transform.localPosition = new Vector3((float)tx, (float)ty, (float)tz);
        go.transform.localRotation = Quaternion.Euler(0f, (float)rot3, 0f); //axis is Y
    }

    /// <summary>
    /// Position plus a Z rotation interpolated linearly, without wrap handling.
    /// </summary>
    private void node_t_rz()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameTs(nnode, cs, nkf);

        double tx = m_x;
        double ty = m_y;
        double tz = -m_z; //for Unity
        double rot1 = m_nr1[ROT];
        double rot2 = m_nr2[ROT];
        double rot = rot1 + ((rot2 - rot1) * cs) / 100;

        GameObject go = this.m_p3Dnodes[nnode];
        go.transform.localPosition = new Vector3((float)tx, (float)ty, (float)tz);
        go.transform.localRotation = Quaternion.Euler(0f, 0f, (float)rot); //axis is Z
        DebugNodePrintLn("Applying node " + nnode + " T_RZ: " + tx + ", " + ty + ", " + tz + " rotz = " + rot);
    }

    private void node_t_s()
    {
        DebugNodePrintLn("node_t_s is empty");
    }

    /// <summary>
    /// Places a thing in the world from UTM keyframe values: easting and northing are offset by the
    /// scenario minimum and become Unity X and Z, while keyframe Z becomes height. Example: easting
    /// 500123 with minimum 500000 gives x 123.
    /// </summary>
    private void node_t_utm_ry_heading()
    {
        int cs = m_currentCentisecondsIntoKeyframe;
        int nkf = (int)m_currentkeyframe;
        int nnode = m_currentnodeid;
        GetFrameTs(nnode, cs, nkf);

        double tx = m_x;
        double ty = m_y;
        // Keyframe Z is used unflipped here, as the Unity Y value.
        double tz = m_z;
        double xutm = tx - m_minUTM_x; //place in terrain coordinates - terrain pieces have their own coordinates too
        double yutm = ty - m_minUTM_y;
        double rot1 = m_nr1[ROT];
        double rot2 = m_nr2[ROT];

        double rot1a = rot1;
        double rot2a = rot2;
        if(rot2a - rot1a > 180)
        {
            rot1a = rot1a + 360;
        }
        else if(rot1a - rot2a > 180)
        {
            rot2a = rot2a + 360;
        }

        // Heading is interpolated the short way round, as in node_t_ry, before being turned by
        // −90.
        double rot = rot1a + ((rot2a - rot1a) * cs) / 100;
        if(rot < 0)
        {
            rot = rot + 360;
        }
        else if(rot > 360)
        {
            rot = rot - 360;
        }
        double rot3 = rot - 90;

        GameObject go = this.m_p3Dnodes[nnode];
        Vector3 vector = m_v3dnode_T[nnode];
        vector.x = (float)xutm;
        vector.y = (float)tz;
        vector.z = (float)yutm;
        // World position, not local, so the thing is placed in terrain coordinates whatever its
        // parent.
        go.transform.position = vector; //relative to the terrain, which is made by loading of unity scene
        go.transform.localRotation = Quaternion.Euler(0f, (float)rot3, 0f);  //axis is Y
        DebugNodePrintLn("Applying node " + nnode + " T_UTM_RY_HEADING: " + xutm + ", " + tz + ", " + yutm
            + " heading = " + rot + " roty = " + rot3);
    }

    private void node_t_utm_ry_heading_with_pathsteps()
    {
        DebugNodePrintLn("node_t_utm_ry_heading_with_pathsteps is empty");
    }

    // methods to support interpolation of values between keyframes
    double[] m_nr1 = new double[KeyFrame.NUMDOUBLES];
    /// <summary>
    /// m_nr1 and m_nr2 hold every column of the current and next keyframe for one node. All
    /// GetFrame methods and node_s overwrite them, and the node methods read them right after.
    /// </summary>
    double[] m_nr2 = new double[KeyFrame.NUMDOUBLES];

    /// <summary>
    /// Rotation result of GetFrameR or GetFrameInterpR, read by the node method that called them.
    /// </summary>
    double m_rot;

    /// <summary>
    /// Copies the current and next keyframe rows of a node and interpolates ROT linearly by cs /
    /// 100. Example: 10° to 30° at cs 40 gives 18°.
    /// </summary>
    private void GetFrameR(int nodenum, int cs, int nkf)
    {
        int ng;
        for(int i = 0; i < KeyFrame.NUMDOUBLES; i++)
        {
            m_nr1[i] = m_keyframes[nkf].m_nodes[nodenum, i];
        }
        // The last keyframe pairs with itself, so values hold steady at the end.
        if(nkf < m_keyframes.Count - 1)
        {
            ng = nkf + 1;
        }
        else
        {
            ng = nkf;
        }
        for(int i = 0; i < KeyFrame.NUMDOUBLES; i++)
        {
            m_nr2[i] = m_keyframes[ng].m_nodes[nodenum, i];
        }
        double rot1 = m_nr1[ROT];
        double rot2 = m_nr2[ROT];
        m_rot = rot1 + ((rot2 - rot1) * cs) / 100;
    }

    /// <summary>
    /// Interpolates a heading in degrees from h0 to h1 by fraction f (0 to 1) the short way round.
    /// Example without wrap: 10 to 50 at f 0.25 gives 20. Equal headings are returned unchanged.
    /// </summary>
    private double getInterpHeading(double h0, double h1, double f)
    {
        if(h1 == h0)
        {
            return h0;
        }
        double hc = 0;
        double dif = h1 - h0;
        if(h1 > h0)
        {
            // Wraparound case going up, for example h0 = 10, h1 = 350: h0 becomes 370 and the
            // result runs from 370 down to 350, reaching 360 at f = 0.5; the result can leave
            // 0..360.
            if(dif > 180)
            {
                h0 = h0 + 360;
                hc = h0 + f * (h1 - h0);
            }
            else
            {
                hc = h0 + f * dif;
            }
        }
        else
        {
            // Wraparound case going down, for example h0 = 350, h1 = 10: h1 becomes 370, and the
            // result runs from 350 up to 370.
            if(h0 - h1 > 180)
            {
                h1 = h1 + 360;
                hc = h0 + f * (h1 - h0);
            }
            else
            {
                hc = h0 + f * (h1 - h0);
            }
        }
        return hc;
    }

    /// <summary>
    /// Interpolates rotations on a 0 to 3600 scale with a forced direction. dir 0 interpolates
    /// straight; a positive dir always increases, adding 3600 to a smaller rot2; a negative dir
    /// always decreases. Example: dir positive, 3500 to 100 at f 0.75: rot2 becomes 3700, the
    /// result 3650, reduced to 50.
    /// </summary>
    private double getInterpRot(double rot1, double rot2, double dir, double f)
    {
        double rotc = 0.0;
        if(dir == 0) //either side rotate through smallest angle - can be 0 to 3600
        {
            rotc = rot1 + (rot2 - rot1) * f;
            return rotc;
        }

        if(dir > 0) //rot1 to rot2, rot2 1800 + rot1
        {
            if(rot2 < rot1)
            {
                rot2 = rot2 + 3600;
            }
        }
        else //<< 0 rot2 to rot1, rot1 1800 + rot2
        {
            if(rot2 > rot1)
            {
                rot1 = rot1 + 3600;
            }
        }
        rotc = rot1 + (rot2 - rot1) * f;
        // A negative result is raised once by 3600; a result above 3600 is reduced modulo 3600.
        if(rotc < 0)
        {
            rotc = rotc + 3600;
        }
        else if(rotc > 3600)
        {
            rotc = rotc % 3600;
        }
        return rotc;
    }

    /// <summary>
    /// Like GetFrameR, but the rotation goes through getInterpRot with the first keyframe's SPEED
    /// value as its direction.
    /// </summary>
    private void GetFrameInterpR(int nodenum, int cs, int nkf)
    {
        int ng;
        for(int i = 0; i < KeyFrame.NUMDOUBLES; i++)
        {
            m_nr1[i] = m_keyframes[nkf].m_nodes[nodenum, i];
        }
        if(nkf < m_keyframes.Count - 1)
        {
            ng = nkf + 1;
        }
        else
        {
            ng = nkf;
        }
        for(int i = 0; i < KeyFrame.NUMDOUBLES; i++)
        {
            m_nr2[i] = m_keyframes[ng].m_nodes[nodenum, i];
        }
        double rot1 = m_nr1[ROT];
        double rot2 = m_nr2[ROT];
        double dir = m_nr1[SPEED];
        m_rot = getInterpRot(rot1, rot2, dir, cs / 100.0);
    }

    /// <summary>
    /// Copies the current and next keyframe rows of a node and interpolates TX, TY and TZ into m_x,
    /// m_y and m_z. Example: tx 100 to 120 at cs 30 gives 106.
    /// </summary>
    private void GetFrameTs(int nodenum, int cs, int nkf)
    {
        int ng;
        for(int i = 0; i < KeyFrame.NUMDOUBLES; i++)
        {
            m_nr1[i] = m_keyframes[nkf].m_nodes[nodenum, i];
        }
        if(nkf < m_keyframes.Count - 1)
        {
            ng = nkf + 1;
        }
        else
        {
            ng = nkf;
        }
        for(int i = 0; i < KeyFrame.NUMDOUBLES; i++)
        {
            m_nr2[i] = m_keyframes[ng].m_nodes[nodenum, i];
        }
        double tx1 = m_nr1[TX];
        double ty1 = m_nr1[TY];
        double tz1 = m_nr1[TZ];
        double tx2 = m_nr2[TX];
        double ty2 = m_nr2[TY];
        double tz2 = m_nr2[TZ];
        // The values are left unflipped; each caller decides how to map them onto Unity axes.
        m_x = tx1 + ((tx2 - tx1) * cs) / 100;
        m_y = ty1 + ((ty2 - ty1) * cs) / 100;
        m_z = tz1 + ((tz2 - tz1) * cs) / 100;
    }

    // time before which the viewpoint keys are ignored
    private float m_timestamp;

    void Update()
    {
        //Execute only when we are in the mode of running
        //MODE_PAUSED is for single frames and single steps
        if(!m_fileLoaded)
        {
            return;
        }
        // Stopped scenarios do not advance; paused ones fall through to the else branch below.
        if(m_runningmode == MODE_STOPPED)
        {
            return;
        }

        // Frame time is truncated to whole milliseconds. Example: 16.7 ms adds 16.
        long deltaelapsed = (long)(Time.deltaTime * 1000); //deltatime is in seconds, * 1000 to make milliseconds
        if(m_runningmode == MODE_RUNNING)
        {
            m_sumelapsed += deltaelapsed;
            // Integer division by 10 gives whole 10 ms ticks before scaling. Example: 48 ms over
            // three frames gives 4 ticks.
            int numcsteps = (int)(m_sumelapsed / 10 * m_timemultiplier);//10 milliseconds per centisecond

            // Time is recomputed from the base each frame, so per-frame truncation does not build
            // up.
            DTime dtime1 = TimeServer.AdjustedTimeC(m_runbaseTime, numcsteps, m_timeStepUnit);
            int[] diffdtime = TimeServer.DiffTimeC(dtime1, m_stopTime);
            int diffdtimedays = diffdtime[0];
            // Past the stop time the clock is clamped and paused, and the Play button returns.
            if(diffdtimedays > 0)
            {
                this.setCurrentTime(m_stopTime);
                m_runningmode = MODE_PAUSED;  //stop the clock!
                m_showPlay = true;
            }
            else
            {
                this.setCurrentTime(dtime1);
            }
            bool updatemanual = true;
            // Runs every frame while running, with a manual time step.
            StartCoroutine(updateModel(updatemanual));
        }
        else
        {
            // Clearing the total means resuming counts elapsed time from the new base only.
            m_sumelapsed = 0;
        }
    }

    /// <summary>
    /// Cycles through the four panel states: 3 to 0 hides everything, 0 to 1 shows the minimal
    /// strip, 1 to 2 the top panel, 2 to 3 top and side panels.
    /// </summary>
    public void changeGUIState()
    {
        switch(m_guistate)
        {
            case 0:
                m_guistate = 1;
                m_gui_show_top = false;
                m_gui_show_side = false;
                m_gui_show_minimal = true;
                break;
            case 1:
                m_guistate = 2;
                m_gui_show_top = true;
                m_gui_show_side = false;
                m_gui_show_minimal = false;
                break;
            case 2:
                m_guistate = 3;
                m_gui_show_top = true;
                m_gui_show_side = true;
                m_gui_show_minimal = false;
                break;
            case 3:
                m_guistate = 0;
                m_gui_show_top = false;
                m_gui_show_side = false;
                m_gui_show_minimal = false;
                break;
        }
    }

    private void showGUIStateButton()
    {
        if(m_scenario != null)
        {
            if(GUI.Button(new Rect(0f, 0f, 24f, 24f), new GUIContent(m_textureShowControls, "tooltip")))
            {
                // GUI.Button returns true only in the event of the click, so this label is drawn
                // only then.
                GUI.Label(new Rect(10, 10, 65, 20), GUI.tooltip);
                this.changeGUIState();
            }
        }
    }

    /// <summary>
    /// Toggles between the right and bottom train-panel layouts; any other value is left unchanged.
    /// </summary>
    public void changeControlPanelState()
    {
        switch(m_controlpanelpos)
        {
            case PANEL_RIGHT:
                m_controlpanelpos = PANEL_BOTTOM;
                break;
            case PANEL_BOTTOM:
                m_controlpanelpos = PANEL_RIGHT;
                break;
        }
    }

    /// <summary>
    /// Button that toggles the train panel layout, drawn at the position OnGUI computed for the
    /// current layout.
    /// </summary>
    private void showControlPanelStateButton(int x, int y)
    {
        if(m_scenario != null)
        {
            if(GUI.Button(new Rect(x, y, 24f, 24f), new GUIContent(m_textureShowControls, "tooltip")))
            {
                GUI.Label(new Rect(400, 10, 65, 20), GUI.tooltip);
                this.changeControlPanelState();
            }
        }
    }

    /// <summary>
    /// Immediate-mode GUI, which Unity can call several times per frame, once per event. Layout is
    /// derived from the play texture size. It draws the panels, applies slider values to the manual
    /// thing, and turns mouse and keys into camera moves.
    /// </summary>
    void OnGUI()
    {
        int tbheight = m_texturePlay.height;
        int tbwidth = m_texturePlay.width;
        int gapwidth = tbwidth / 5;
        int gap = 4;
        int toprowheight = 20;
        int btnsheight = toprowheight + tbheight + gapwidth;
        int btnsheighth = btnsheight + tbheight + gapwidth;
        // Example with a 32-pixel texture: gapwidth 6, btnsheight 58, btnsheighth 96, btnsheights
        // 96 + 21 = 117 and btmpanelheight 155; each label and popup row below adds 38.
        int btnsheights = btnsheighth + 2 * tbheight / 3;
        int btmpanelheight = btnsheights + tbheight + gapwidth;

        // side panel
        int labelheighth = btmpanelheight + tbheight + gapwidth;
        int labelheights = labelheighth + tbheight + gapwidth;
        int poplistheighth = labelheights + tbheight + gapwidth;
        int poplistheights = poplistheighth + tbheight + gapwidth;
        int slidersheighth = poplistheights + tbheight + gapwidth;

        int panelheight = Screen.height - 2 * (tbheight + gapwidth);
        int bottomrowy = Screen.height - tbheight - gapwidth;
        int toppanelheight = btnsheight;
        int leftmargin = 10;
        int buttonstep = tbwidth + gapwidth;
        int debugwidth = (Screen.width / 2); //width of debug window
        int debugx = Screen.width / 4; //horiz pos of debug window

        // The panel-state button is always drawn once a scenario is loaded, so every panel can be
        // brought back.
        showGUIStateButton();
        // Minimal strip: play or pause, previous and next viewpoint, and the current time along
        // the top edge.
        if(m_gui_show_minimal)
        {
            if(m_scenario != null)
            {
                if(m_showPlay) //the player is stopped
                {
                    if(GUI.Button(new Rect(24 + gapwidth, 0f, 24 + gapwidth, tbheight), m_texturePlay))
                    {
                        m_showPlay = false;
                        this.OnPlay();
                    }
                }
                else
                {
                    if(GUI.Button(new Rect(24 + gapwidth, 0f, tbwidth, tbheight), m_texturePause))
                    {
                        m_showPlay = true;
                        this.OnPlay();
                    }
                }
                if(GUI.Button(new Rect(24 + gapwidth + tbwidth + gapwidth, 0f, tbwidth, tbheight), m_texturePrevious))
                {
                    this.OnNextCamera(-1);
                }
                if(GUI.Button(new Rect(24 + gapwidth + 2 * (tbwidth + gapwidth), 0f, tbwidth, tbheight), m_textureNext))
                {
                    this.OnNextCamera(1);
                }
                GUI.Label(new Rect(24 + gapwidth + 3 * (tbwidth + gapwidth), 0f, 180, 20), m_strcurrenttime);
            }
        }
        if(m_gui_show_side)
        {
            // debug window
            if(m_showdebugwindow)
            {
                // The debug window shares scrollViewVector with the scenario and viewpoint lists,
                // so scrolling one moves the others.
                scrollViewVector = GUI.BeginScrollView(new Rect(debugx, 100, debugwidth, 400), scrollViewVector, new Rect(0, 100, debugwidth, 3000));
                if(m_debugreport != null)
                {
                    GUI.TextArea(new Rect(0, 100, debugwidth, 3000), m_debugreport);
                }
                GUI.EndScrollView();
            }
            // There is no Quit button in the web player; in the editor pressing it only logs.
            if(!Application.isWebPlayer)
            {
                if(GUI.Button(new Rect(leftmargin + buttonstep, bottomrowy, 50f, tbheight), "Quit"))
                {
                    if(Application.isEditor)
                    {
                        DebugPrintLn("Attempted to quit from the Editor.");
                    }
                    else
                    {
                        Application.Quit();
                    }
                }
            }
            string strbtnlabel = "Show debug ON";
            if(m_showdebugwindow == false)
            {
                strbtnlabel = "Show debug OFF";
            }
            if(GUI.Button(new Rect(leftmargin + buttonstep, bottomrowy - (tbheight + gapwidth), 160f, tbheight), strbtnlabel))
            {
                m_showdebugwindow = !m_showdebugwindow;
            }
        } // end of side panel
        // Example with a 32-pixel texture: 10 + 130 + 6 + 38 + 32 + 6 = 222 pixels.
        int sidepanelwidth = leftmargin + 130 + gapwidth + buttonstep + tbwidth + gapwidth;
        if(m_gui_show_top)
        {
            GUI.Box(new Rect(0, 0, Screen.width, toppanelheight), string.Empty);
        }

        if(m_gui_show_side)
        {
            GUI.Box(new Rect(0, toppanelheight, sidepanelwidth, Screen.height - toppanelheight), string.Empty);
        }

        int uiwidth = 0;
        // Defaults used when no manual panel is drawn; the mouse test below reads them only when
        // manual control is used.
        int uiposx = 1000;
        int uiheight = 0;
        int uiposy = 0;

        // manual control panel
        if(m_manualcontrolused)
        {
            // The panel layout depends on the manually controlled thing's type; other types get no
            // manual panel.
            switch(m_manuallycontrolledthing.m_itype)
            {
                case Utilities.ORIGINAL_ITYPE_SIDEWHEELER:
                    int throttlewidth = 160;
                    int rudderwidth = 200;
                    int gpswidth = 200;
                    uiwidth = throttlewidth + rudderwidth + gpswidth;
                    uiposx = (Screen.width - uiwidth) / 2;
                    uiheight = 2 * (tbheight + gapwidth);
                    uiposy = Screen.height - uiheight;
                    GUI.Box(new Rect(uiposx, uiposy, uiwidth, uiheight), string.Empty);

                    GUI.Label(new Rect(uiposx, uiposy + gapwidth, 160, 20), m_manuallycontrolledthing.m_name);
                    string strspeed = " 0";
                    // Speed in metres per second is converted to knots and rounded to the nearest
                    // integer.
                    int ispeed = (int)(0.5 + m_manuallycontrolledthing.m_statevmanual[9] / Utilities.METRES_PER_SECOND_PER_KNOT);
                    if(ispeed < 10 && ispeed >= 0)
                    {
                        strspeed = " " + ispeed;
                    }
                    else
                    {
                        strspeed = string.Empty + ispeed;
                    }
                    m_currentmanualspeed = ispeed;
                    string strt = "Throttle:  (speed " + strspeed + " knots)";
                    GUI.Label(new Rect(uiposx + throttlewidth, uiposy + gapwidth, rudderwidth, 20), strt);

                    string strr = "000";
                    // Heading is truncated, brought into 0 to 359 and shown with three digits.
                    // Example: −15 becomes 345, 7 becomes "007" and 45 "045".
                    int iheading = (int)m_manuallycontrolledthing.m_statevmanual[3];
                    while(iheading < 0)//correct for negative angles
                    {
                        iheading = iheading + 360;
                    }
                    while(iheading >= 360)
                    {
                        iheading = iheading - 360;
                    }
                    if(iheading < 10 && iheading >= 0)
                    {
                        strr = "00" + iheading;
                    }
                    else if(iheading < 100)
                    {
                        strr = "0" + iheading;
                    }
                    else
                    {
                        strr = string.Empty + iheading % 360;
                    }
                    m_currentmanualheading = iheading;
                    string strr2 = "Rudder:  (heading " + strr + ")";
                    GUI.Label(new Rect(uiposx + throttlewidth + rudderwidth, uiposy + gapwidth, gpswidth, 20), strr2);

                    int w = rudderwidth - gapwidth;
                    // The throttle and rudder are written to the manual thing from their slider
                    // values every GUI call, not only on change.
                    m_throttleslidervalue = GUI.HorizontalSlider(new Rect(uiposx + throttlewidth, uiposy + gapwidth + tbheight, w, 20), m_throttleslidervalue, 1f, 2 * m_throttlemax + 1);
                    // Example: slider 11 gives throttle 0, slider 1 gives −10 and slider 21 gives
                    // 10.
                    double nt = m_throttleslidervalue - m_throttlemax - 1;
                    if(m_manuallycontrolledthing != null)
                    {
                        m_manuallycontrolledthing.m_throttle = nt;
                    }

                    int wrudder = gpswidth - gapwidth;
                    m_rudderslidervalue = GUI.HorizontalSlider(new Rect(uiposx + throttlewidth + rudderwidth, uiposy + gapwidth + tbheight, wrudder, 20), m_rudderslidervalue, 1f, 2 * m_ruddermax + 1);
                    nt = m_rudderslidervalue - m_ruddermax - 1;
                    if(m_manuallycontrolledthing != null)
                    {
                        m_manuallycontrolledthing.m_rudder = nt;
                    }
                    break;
                case 6: //manually driven train
                    int namewidth = 160;
                    int regulatorwidth = 200;
                    int reverserwidth = 200;
                    int brakewidth = 200;
                    int waterwidth = 200;

                    // Right layout: four controls stacked in a column of width 200 at the right
                    // edge, with the layout button at the top right. Bottom layout: five 160 to
                    // 200-pixel sections centred in a row.
                    switch(m_controlpanelpos)
                    {
                        case PANEL_RIGHT:
                            uiwidth = regulatorwidth;
                            uiposx = Screen.width - uiwidth;
                            uiheight = 8 * (tbheight + gapwidth);
                            uiposy = Screen.height - uiheight;
                            m_cposx[0] = uiposx + gapwidth;
                            m_cposy[0] = uiposy + (gapwidth + tbheight);
                            m_cposx[1] = uiposx + gapwidth;
                            m_cposy[1] = uiposy + 2 * (3 * gapwidth + tbheight);
                            m_cposx[2] = uiposx + gapwidth;
                            m_cposy[2] = uiposy + 3 * (3 * gapwidth + tbheight);
                            m_cposx[3] = uiposx + gapwidth;
                            m_cposy[3] = uiposy + 4 * (3 * gapwidth + tbheight);
                            m_cposx[4] = uiposx + uiwidth - tbheight;
                            m_cposy[4] = uiposy + gapwidth;
                            break;
                        case PANEL_BOTTOM:
                            uiwidth = namewidth + regulatorwidth + reverserwidth + brakewidth + waterwidth;
                            uiposx = (Screen.width - uiwidth) / 2;
                            uiheight = 2 * (tbheight + gapwidth);
                            uiposy = Screen.height - uiheight;
                            m_cposx[0] = uiposx + namewidth;
                            m_cposy[0] = uiposy + gapwidth;
                            m_cposx[1] = uiposx + namewidth + regulatorwidth;
                            m_cposy[1] = uiposy + gapwidth;
                            m_cposx[2] = uiposx + namewidth + regulatorwidth + reverserwidth;
                            m_cposy[2] = uiposy + gapwidth;
                            m_cposx[3] = uiposx + namewidth + regulatorwidth + reverserwidth + brakewidth;
                            m_cposy[3] = uiposy + gapwidth;
                            m_cposx[4] = uiposx + uiwidth - tbheight;
                            m_cposy[4] = uiposy + gapwidth;
                            break;
                    }

                    // The layout button is drawn before the box, at the position set just above.
                    showControlPanelStateButton(m_cposx[4], m_cposy[4]);
                    GUI.Box(new Rect(uiposx, uiposy, uiwidth, uiheight), string.Empty);

                    GUI.Label(new Rect(uiposx, uiposy + gapwidth, 160, 20), m_manuallycontrolledthing.m_name);

                    //wheels slipping is marked with m_manual_wheelslipping
                    string strspeedmph = " 0";
                    // Train speed is index [0, 9] of the train's manual state, converted to miles
                    // per hour and rounded.
                    int ispeedmph = (int)(0.5 + m_manuallycontrolledthing.m_trainstatevmanual[0, 9] / Utilities.METRES_PER_SECOND_PER_MPH);
                    if(ispeedmph < 10 && ispeedmph >= 0)
                    {
                        strspeedmph = " " + ispeedmph;
                    }
                    else
                    {
                        strspeedmph = string.Empty + ispeedmph;
                    }
                    m_currentmanualspeed = ispeedmph;
                    string strregulator;
                    if(m_manuallycontrolledthing.m_manual_wheelslipping)
                    {
                        strregulator = "Regulator:  wheels slipping";
                    }
                    else
                    {
                        strregulator = "Regulator:  (speed " + strspeedmph + " mph)";
                    }
                    GUI.Label(new Rect(m_cposx[0], m_cposy[0], regulatorwidth, 20), strregulator);

                    // w and nt were declared in the side-wheeler case; switch sections share one
                    // scope in C#, so they are reused here after fresh assignment.
                    w = regulatorwidth - gapwidth;
                    // The regulator slider value goes to the train unchanged.
                    m_regulatorslidervalue = GUI.HorizontalSlider(new Rect(m_cposx[0], m_cposy[0] + tbheight, w, 20), m_regulatorslidervalue, m_regulatormin, m_regulatormax);
                    nt = m_regulatorslidervalue;
                    if(m_manuallycontrolledthing != null)
                    {
                        m_manuallycontrolledthing.m_regulator = nt;
                    }

                    string strreverserpercent = string.Empty;
                    double dreverser = m_manuallycontrolledthing.m_reverser;
                    double dreversermax = m_manuallycontrolledthing.m_reversermax;
                    // The reverser is shown as a percentage of its maximum. Example: −5 of 10
                    // shows "-50%".
                    int ireverser = (int)((dreverser / dreversermax) * 100);
                    if(ireverser < 10 && ireverser >= 0)
                    {
                        strreverserpercent = " " + (ireverser) + "%";
                    }
                    else
                    {
                        strreverserpercent = string.Empty + (ireverser) + "%";
                    }
                    string strreverser = "Reverser: " + strreverserpercent;
                    GUI.Label(new Rect(m_cposx[1], m_cposy[1], reverserwidth, 20), strreverser);

                    w = reverserwidth - gapwidth;
                    m_reverserslidervalue = GUI.HorizontalSlider(
                        new Rect(m_cposx[1], m_cposy[1] + tbheight, w, 20), m_reverserslidervalue,
                        1f, 2 * m_reversermax + 1);
                    // Same centring as the throttle: slider 1 to 21 becomes −10 to 10.
                    nt = m_reverserslidervalue - m_reversermax - 1;
                    if(m_manuallycontrolledthing != null)
                    {
                        m_manuallycontrolledthing.m_reverser = nt;
                    }

                    string strf = string.Empty;
                    double dbrake = m_manuallycontrolledthing.m_brake;
                    double dbrakemax = m_manuallycontrolledthing.m_brakemax;
                    // Example: brake 2.5 of 10 shows " 25%"; the brake slider value is applied
                    // unchanged.
                    int ibrake = (int)(dbrake / dbrakemax * 100.0);
                    if(ibrake < 10 && ibrake >= 0)
                    {
                        strf = " " + ibrake + "%";
                    }
                    else
                    {
                        strf = string.Empty + ibrake + "%";
                    }
                    string strbrk = "Brake: " + strf;
                    GUI.Label(new Rect(m_cposx[2], m_cposy[2], brakewidth, 20), strbrk);

                    w = brakewidth - gapwidth;
                    m_brakeslidervalue = GUI.HorizontalSlider(
                        new Rect(m_cposx[2], m_cposy[2] + tbheight, w, 20), m_brakeslidervalue,
                        m_brakemin, m_brakemax);
                    nt = m_brakeslidervalue;
                    if(m_manuallycontrolledthing != null)
                    {
                        m_manuallycontrolledthing.m_brake = nt;
                    }

                    // Water rate is shown truncated to whole pounds per minute.
                    double waterrate = m_manuallycontrolledthing.m_waterrate_lbspermin;
                    int iwater = (int)waterrate;
                    string strw = string.Empty;
                    if(iwater < 10 && iwater >= 0)
                    {
                        strw = " " + iwater;
                    }
                    else
                    {
                        strw = string.Empty + (iwater);
                    }
                    string strwater = "Water usage rate: " + strw + " lbs/min";
                    GUI.Label(new Rect(m_cposx[3], m_cposy[3], waterwidth, 20), strwater);
                    break;
            }
        }

        // Top panel

        if(m_gui_show_top)
        {
            // Top panel: step back, play or pause, stop, step forward and the time slider, all
            // only once a scenario is loaded.
            if(m_scenario != null)
            {
                if(GUI.Button(new Rect(leftmargin, toprowheight, tbwidth, tbheight), m_texturePrevious))
                {
                    this.doStepBack();
                }
            }
            if(m_scenario != null)
            {
                if(m_showPlay)
                {
                    if(GUI.Button(new Rect(leftmargin + buttonstep, toprowheight, tbwidth, tbheight), m_texturePlay))
                    {
                        m_showPlay = false;
                        this.OnPlay();
                    }
                }
                else
                {
                    if(GUI.Button(new Rect(leftmargin + buttonstep, toprowheight, tbwidth, tbheight), m_texturePause))
                    {
                        m_showPlay = true;
                        this.OnPlay();
                    }
                }
            }
            if(m_scenario != null)
            {
                if(GUI.Button(new Rect(leftmargin + 2 * buttonstep, toprowheight, tbwidth, tbheight), m_textureStop))
                {
                    this.OnStop();
                }
            }
            if(m_scenario != null)
            {
                if(GUI.Button(new Rect(leftmargin + 3 * buttonstep, toprowheight, tbwidth, tbheight), m_textureNext))
                {
                    this.doStep();
                }
            }

            if(m_scenario != null)
            {
                double val = m_timeslidervalue;
                int xpos = leftmargin + 4 * buttonstep;
                int xw = Screen.width - xpos - gapwidth;
                GUI.Label(new Rect(xpos, gap, 80f, 20), "Time slider");
                // The slider runs from 0 to m_NTIMESLIDERSTEPS; the value set by setCurrentTime is
                // shown and dragging changes it.
                m_timeslidervalue = GUI.HorizontalSlider(new Rect(xpos, toprowheight + tbheight / 2, xw, 20), m_timeslidervalue, 0f, m_NTIMESLIDERSTEPS);
                // Called on every GUI pass; it reacts only when the value has changed.
                this.sldTimeMouseDragged();

                GUI.Label(new Rect(xpos + 100, gap, 180, 20), m_strcurrenttime);
                GUI.Label(new Rect(xpos + 300, gap, 500, 20), " ScenarioViewer U3D Version " + Utilities.m_versionnumber + " - " + m_scenario.m_title);
            }
        }

        if(m_gui_show_side)
        {
            // Start of side panel
            if(this.m_scenario != null)
            { //switch smoke and wake on and off
                // Side panel: each toggle flips its flag and shows or hides the objects; the
                // emitters are left as they are, so playback state is kept.
                if(this.m_showSmoke)
                {
                    if(GUI.Button(new Rect(leftmargin, btnsheight, tbwidth, tbheight), m_textureShowSmoke))
                    {
                        this.m_showSmoke = false;
                        this.setActiveSmokeForThings(false);
                    }
                }
                else
                {
                    if(GUI.Button(new Rect(leftmargin, btnsheight, tbwidth, tbheight), m_textureHideSmoke))
                    {
                        this.m_showSmoke = true;
                        this.setActiveSmokeForThings(true);
                    }
                }

                if(this.m_showWake)
                {
                    if(GUI.Button(new Rect(leftmargin + buttonstep, btnsheight, tbwidth, tbheight), m_textureShowWake))
                    {
                        this.m_showWake = false;
                        this.setActiveWakeForThings(false);
                    }
                }
                else
                {
                    if(GUI.Button(new Rect(leftmargin + buttonstep, btnsheight, tbwidth, tbheight), m_textureHideWake))
                    {
                        this.m_showWake = true;
                        this.setActiveWakeForThings(true);
                    }
                }

                if(this.m_showShadow)
                {
                    if(GUI.Button(new Rect(leftmargin + 2 * buttonstep, btnsheight, tbwidth, tbheight), m_textureShowShadow))
                    {
                        this.m_showShadow = false;
                        this.setActiveShadow(false);
                    }
                }
                else
                {
                    if(GUI.Button(new Rect(leftmargin + 2 * buttonstep, btnsheight, tbwidth, tbheight), m_textureHideShadow))
                    {
                        this.m_showShadow = true;
                        this.setActiveShadow(true);
                    }
                }
            }

            // Left-justified buttons make the popup lists read like list boxes; the skin is reset
            // to null at the end of the side panel.
            GUI.skin = skinLeftJustifyButton;  //all popups etc come out left justified within the button
            GUI.Label(new Rect(leftmargin, btnsheighth, 80f, 20), "Scenarios:");
            int px = gapwidth;
            int py = btnsheights;
            int pw = tbheight;
            int phx = sidepanelwidth - 2 * gapwidth;
            var popupRect = new Rect(px, py, phx, pw);
            // Pressing the popup opens the list; while it is open the viewpoint controls below are
            // not drawn.
            if(GUI.Button(popupRect, m_selectedscenario))
            {
                this.m_editingscenariolistbox = true;
            }
            if(m_editingscenariolistbox)
            {
                int panelavailableheight = Screen.height;
                int sheight = panelavailableheight - py - pw;
                int nscenarios = m_scenarionames.Count;
                // The content height grows with the entry count so the list scrolls when longer
                // than the screen.
                scrollViewVector = GUI.BeginScrollView(new Rect(0, py + pw, sidepanelwidth, sheight), scrollViewVector, new Rect(0, py + pw, sidepanelwidth, nscenarios * pw));
                for(int i = 0; i < nscenarios; i++)
                {
                    // Choosing an entry closes the list and opens that scenario at once.
                    if(GUI.Button(new Rect(popupRect.x, (popupRect.height * i) + popupRect.y + popupRect.height, popupRect.width, popupRect.height), m_scenarionames[i]))
                    {
                        m_selectedscenario = m_scenarionames[i];
                        m_editingscenariolistbox = false;
                        DebugFilePrintLn("1. Opening " + m_selectedscenario + "\n");
                        this.OpenScenario(m_selectedscenario);
                    }
                }
                GUI.EndScrollView();
            }
            else
            {
                // With the list closed, viewpoint controls follow; with the viewpoint list open,
                // fog, heading and help buttons are hidden.
                if(m_scenario != null)
                {
                    GUI.Label(new Rect(leftmargin, btmpanelheight, 80f, 20), "Viewpoints:");
                    if(GUI.Button(new Rect(leftmargin + 60 + gapwidth, btmpanelheight, tbwidth, tbheight), m_texturePrevious))
                    {
                        this.OnNextCamera(-1);
                    }
                    if(GUI.Button(new Rect(leftmargin + 60 + gapwidth + buttonstep, btmpanelheight, tbwidth, tbheight), m_textureNext))
                    {
                        this.OnNextCamera(1);
                    }
                    px = gapwidth;
                    py = labelheighth;
                    pw = tbheight;
                    phx = sidepanelwidth - 2 * gapwidth;
                    popupRect = new Rect(px, py, phx, pw);
                    if(GUI.Button(popupRect, m_selectedviewpointlistname))
                    {
                        this.m_editingviewpointlistbox = true;
                        // Opening the list re-enables the current camera.
                        m_viewpoints[m_camptr].m_camera.enabled = true;
                    }
                    if(m_editingviewpointlistbox)
                    {
                        int panelavailableheight = Screen.height;
                        int sheight = panelavailableheight - py - pw;
                        int nviewpoints = m_viewpoints.Count;
                        // Each entry sits one popup height below the previous one.
                        scrollViewVector = GUI.BeginScrollView(new Rect(0, py + pw, sidepanelwidth, sheight), scrollViewVector, new Rect(0, py + pw, sidepanelwidth, nviewpoints * pw));
                        for(int i = 0; i < nviewpoints; i++)
                        {
                            if(GUI.Button(new Rect(popupRect.x, (popupRect.height * i) + popupRect.y + popupRect.height, popupRect.width, popupRect.height), m_viewpoints[i].m_listname))
                            {
                                m_selectedviewpointlistname = m_viewpoints[i].m_listname;
                                m_editingviewpointlistbox = false;
                                m_viewpoints[m_camptr].m_camera.enabled = false;
                                m_viewpoints[i].m_camera.enabled = true;
                                m_currentcamera = m_viewpoints[i].m_camera;
                                m_currentviewpoint = m_viewpoints[i];
                                m_camptr = i;
                            }
                            else
                            {
                                // While the list is open, every GUI call enables the current
                                // camera and disables all others.
                                if(i == m_camptr)
                                {
                                    m_viewpoints[i].m_camera.enabled = true;
                                }
                                else
                                {
                                    m_viewpoints[i].m_camera.enabled = false;
                                }
                            }
                        }
                        GUI.EndScrollView();
                    }
                    else
                    {//do the rest of the buttons here

                        px = gapwidth;
                        py = poplistheighth;
                        pw = tbheight;
                        phx = sidepanelwidth - 2 * gapwidth;
                        popupRect = new Rect(px, py, phx, pw);
                        string strfog = "Show fog ON";
                        if(m_showFog == false)
                        {
                            strfog = "Show fog OFF";
                        }
                        if(GUI.Button(popupRect, strfog))
                        {
                            // Fog can be toggled only when the scenario's visibility allows it;
                            // otherwise the button label changes nothing.
                            if(m_canShowFog)
                            {
                                m_showFog = !m_showFog;
                                if(m_showFog == true)
                                {
                                    RenderSettings.fog = true;
                                    RenderSettings.skybox = null; //do not let skybox be present when fog
                                    RenderSettings.fogColor = m_backgroundColor;
                                }
                                else
                                {
                                    RenderSettings.fog = false;
                                    RenderSettings.skybox = sunny1Skybox;
                                }
                            }
                        }
                        px = gapwidth;
                        py = poplistheights;
                        pw = tbheight;
                        phx = sidepanelwidth - 2 * gapwidth;
                        popupRect = new Rect(px, py, phx, pw);
                        strfog = "Follow heading ON";
                        if(m_followHeading == false)
                        {
                            strfog = "Follow heading OFF";
                        }
                        // Turning follow-heading off makes updateViewpoints hold each dynamic
                        // viewpoint's world heading from the next update on.
                        if(GUI.Button(popupRect, strfog))
                        {
                            m_followHeading = !m_followHeading;
                        }
                        px = gapwidth;
                        py = slidersheighth;
                        pw = tbheight;
                        phx = sidepanelwidth - 2 * gapwidth;
                        popupRect = new Rect(px, py, phx, pw);
                        strfog = "Show help ON";
                        if(m_showhelp == false)
                        {
                            strfog = "Show help OFF";
                        }
                        if(GUI.Button(popupRect, strfog))
                        {
                            m_showhelp = !m_showhelp;
                        }
                        // The help box appears below the help button, 300 by 200 pixels.
                        py = slidersheighth + tbheight + gapwidth;
                        pw = 200;
                        phx = 300;
                        popupRect = new Rect(px, py, phx, pw);
                        string msghelp = "Version: " + Utilities.m_version + "\n";
                        msghelp = msghelp + "Mouse controls:\n";
                        msghelp = msghelp + " left button drag LEFT-RIGHT\n";
                        msghelp = msghelp + " right button drag UP-DOWN\n";
                        msghelp = msghelp + " both buttons drag FORWARD-BACK\n";
                        msghelp = msghelp + "Viewpoint keys\n";
                        msghelp = msghelp + " B - previous viewpoint\n";
                        msghelp = msghelp + " N - next viewpoint\n";
                        msghelp = msghelp + "Zoom keys          Move out/in keys\n";
                        msghelp = msghelp + " A - zoom in         D - move out\n";
                        msghelp = msghelp + " Z - zoom out       C - move in";
                        if(m_showhelp)
                        {
                            GUI.TextArea(popupRect, msghelp);
                        }
                    }
                }
            }

            GUI.skin = null;
        }

        float xmove = 0f;
        float ymove = 0f;

        // Input.mousePosition counts y up from the bottom, while GUI rectangles count from the
        // top.
        float xx = Input.mousePosition.x;
        float yy = Input.mousePosition.y;
        bool mouseoutsidepanel = true;
        // The mouse drives the camera only below the top panel and right of the side panel,
        // measured by their sizes even when they are hidden.
        if(yy < Screen.height - toppanelheight && xx > sidepanelwidth)
        { //mouse is inside a panel or pointing into control panel ignore drag
            if(m_manualcontrolused)
            {
                // With y counted from the bottom, y < uiheight means the pointer is over the
                // bottom-aligned manual panel.
                if(xx > uiposx && xx < uiposx + uiwidth && yy < uiheight)
                {
                    mouseoutsidepanel = false;
                }
            }
        }
        else
        {
            mouseoutsidepanel = false;
        }

        // Left drag turns the heading, right drag changes pitch, and both buttons together change
        // the camera distance.
        if(mouseoutsidepanel)
        {
            bool zoominout = Input.GetMouseButton(0);
            bool panin = Input.GetMouseButton(1);
            xmove = Input.GetAxis("Mouse X");
            ymove = Input.GetAxis("Mouse Y");
            if(zoominout && panin)
            { //both buttons on mouse
                this.OnChangeCameraRadius(ymove);
            }
            else
            {//left move for heading around vertical axis in viewpoint
                if(xmove != 0 && zoominout)
                {
                    this.OnRotateYCamera(xmove);
                }

                if(ymove != 0 && panin)
                { //up down movement of mouse makes viewpoint look up and down
                    this.OnRotateXCamera(ymove);
                }
            }
        }

        // Arrow keys turn and tilt the view by fixed steps; because OnGUI can run more than once a
        // frame, a held key can act more than once per frame.
        bool rotatecameraheadingleft = Input.GetKey(KeyCode.LeftArrow);
        if(rotatecameraheadingleft)
        {
            this.OnRotateYCamera(-0.1f);
        }
        bool rotatecameraheadingright = Input.GetKey(KeyCode.RightArrow);
        if(rotatecameraheadingright)
        {
            this.OnRotateYCamera(0.1f);
        }

        bool rotatecameraheadingup = Input.GetKey(KeyCode.UpArrow);
        if(rotatecameraheadingup)
        {
            this.OnRotateXCamera(0.1f);
        }
        bool rotatecameraheadingdown = Input.GetKey(KeyCode.DownArrow);
        if(rotatecameraheadingdown)
        {
            this.OnRotateXCamera(-0.1f);
        }

        // D and C change the camera distance by ±0.1 and S and X by ±0.02.
        bool moveup = Input.GetKey(KeyCode.D);
        float scrollamount = 0.1f;
        if(moveup)
        {
            this.OnChangeCameraRadius(scrollamount);
        }
        bool movedown = Input.GetKey(KeyCode.C);
        scrollamount = -0.1f;
        if(movedown)
        {
            this.OnChangeCameraRadius(scrollamount);
        }
        bool movein = Input.GetKey(KeyCode.S);
        scrollamount = 0.02f;
        if(movein)
        {
            this.OnChangeCameraRadius(scrollamount);
        }
        bool moveout = Input.GetKey(KeyCode.X);
        scrollamount = -0.02f;
        if(moveout)
        {
            this.OnChangeCameraRadius(scrollamount);
        }

        // A narrows and Z widens the field of view.
        bool zoomin = Input.GetKey(KeyCode.A);
        scrollamount = -0.1f;
        if(zoomin)
        {
            this.OnZoomCameraScroll(scrollamount);
        }
        bool zoomout = Input.GetKey(KeyCode.Z);
        scrollamount = 0.1f;
        if(zoomout)
        {
            this.OnZoomCameraScroll(scrollamount);
        }

        // Held N or B changes the viewpoint at most once every m_viewpointChangeRate seconds.
        bool nextcamera = Input.GetKey(KeyCode.N);
        if(nextcamera)
        {
            if(Time.time >= m_timestamp)
            {
                this.OnNextCamera(1);
                m_timestamp = Time.time + m_viewpointChangeRate;
            }
        }
        bool previouscamera = Input.GetKey(KeyCode.B);
        if(previouscamera)
        {
            if(Time.time >= m_timestamp)
            {
                this.OnNextCamera(-1);
                m_timestamp = Time.time + m_viewpointChangeRate;
            }
        }

        // The scroll wheel changes the field of view directly.
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if(scroll != 0)
        {
            this.OnZoomCameraScroll(scroll);
        }

        //using scroll wheel press for zoom
        bool scrollwheel = Input.GetMouseButton(2);
        // ymove is set only when the pointer is outside the panels, so middle-button zoom works
        // only over the scene.
        if(ymove != 0 && scrollwheel)
        {
            this.OnZoomCameraScroll(0.2f * ymove);
        }
    }

    /// <summary>
    /// Changes the current camera's field of view by 20 degrees per scroll unit, clamped to 0.5 to
    /// 90. Example: 60 with scroll 0.1 gives 62.
    /// </summary>
    private void OnZoomCameraScroll(float scroll)
    {
        if(m_currentcamera == null)
        {
            return;
        }

        float delta = 20f;

        float fieldOfView = m_currentcamera.fieldOfView;
        fieldOfView += delta * scroll;
        if(fieldOfView < m_minFOV)
        {
            fieldOfView = m_minFOV;
        }

        if(fieldOfView > m_maxFOV)
        {
            fieldOfView = m_maxFOV;
        }

        m_currentcamera.fieldOfView = fieldOfView;
    }

    /// <summary>
    /// Turns the current viewpoint's heading by dx degrees, rotating its Y-rotation object. Dynamic
    /// viewpoints add 90 to the local heading, others do not.
    /// </summary>
    private void OnRotateYCamera(float dx)
    {
        float k = 1.0f;//change the dx into rotation
        if(m_currentviewpoint == null)
        {
            return;
        }

        //heading rotation around local Y axis of viewpoint
        float dxh = k * dx;
        Thing thing = m_currentviewpoint.m_thing;
        if(m_dynamicTypes.Contains(thing.m_itype))
        {
            // While following heading the local heading changes, and the world heading is set
            // equal to it.
            if(m_followHeading)
            {
                Viewpoint vpd = m_currentviewpoint;
                vpd.m_localHeading += dxh;
                vpd.m_worldHeading = vpd.m_localHeading;
                double heading = vpd.m_localHeading + 90;
                vpd.m_gameobjectvptry.transform.localRotation = Quaternion.Euler(0f, (float)heading, 0f); //axis is Y
            }
            else
            {
                // With follow-heading off, the world heading changes and the local heading is
                // derived from the thing's interpolated or manual heading, the way
                // updateViewpoints derives it.
                int nnodeh = thing.m_nnode_T_UTM_RY_HEADING;
                double thingheading;
                NodeRecordNew noderecord = m_nodetable.getNodeRecord(nnodeh);
                if(!noderecord.m_ismanualnode)
                {
                    int numframes = m_scenario.m_keyframes.Count;
                    KeyFrame kf1 = m_keyframes[(int)this.m_currentkeyframe];
                    double rotation1 = kf1.m_nodes[nnodeh, KeyFrame.HEADING];
                    if(m_currentkeyframe < numframes - 1)
                    {
                        KeyFrame kf2 = m_keyframes[(int)m_currentkeyframe + 1];
                        double rotation2 = kf2.m_nodes[nnodeh, KeyFrame.HEADING];
                        // The fraction is the centiseconds into the keyframe, as in
                        // updateViewpoints.
                        thingheading = getInterpHeading(rotation1, rotation2, m_currentCentisecondsIntoKeyframe / 100.0);
                    }
                    else
                    {
                        thingheading = rotation1;
                    }
                }
                else
                {
                    double[] manualvalues = noderecord.m_thing.m_statevmanual;
                    thingheading = manualvalues[3];
                }
                Viewpoint vpd = m_currentviewpoint;
                vpd.m_worldHeading += dxh;
                vpd.m_localHeading = (vpd.m_worldHeading - thingheading);
                double heading = vpd.m_localHeading + 90;
                vpd.m_gameobjectvptry.transform.localRotation = Quaternion.Euler(0f, (float)heading, 0f); //axis is Y
            }
        }
        else
        {
            // Viewpoints of other thing types have no heading offset; the change is applied
            // directly to the local heading.
            Viewpoint vpd = m_currentviewpoint;
            vpd.m_localHeading += dxh;
            vpd.m_worldHeading = vpd.m_localHeading;
            double heading = vpd.m_localHeading;
            vpd.m_gameobjectvptry.transform.localRotation = Quaternion.Euler(0f, (float)heading, 0f); //axis is Y
        }
    }

    private void OnRotateXCamera(float dy)
    {
        float k = -1;
        if(m_currentviewpoint == null)
        {
            return;
        }
        // Tilts the pitch object about its own X axis; Transform.Rotate works in local space by
        // default, and k −1 makes upward mouse movement tilt the view up.
        m_currentviewpoint.m_gameobjectvprz.transform.Rotate(k * dy, 0, 0);
    }

    private void OnChangeCameraRadius(float dr)
    {
        if(m_currentviewpoint == null)
        {
            return;
        }
        // The camera object sits on the local Z axis of its parent, so the radius is its distance
        // from the viewpoint's pivot; negative values put it on the other side.
        m_currentviewpoint.m_cameraradius += dr;
        m_currentviewpoint.m_gameobjectcam.transform.localPosition = new Vector3(0f, 0f, m_currentviewpoint.m_cameraradius); //axis is Z
    }    

    /// <summary>
    /// Moves to the next or previous viewpoint with wrap-around, disabling the old camera and
    /// enabling the new one. Example with five viewpoints: index 4 + 1 gives 0, and 0 − 1 gives 4.
    /// </summary>
    private void OnNextCamera(int inc)
    {
        if(m_viewpoints.Count == 0)
        {
            return;
        }
        m_viewpoints[m_camptr].m_camera.enabled = false;
        m_camptr = m_camptr + inc;
        if(m_camptr > m_viewpoints.Count - 1)
        {
            m_camptr = 0;
        }
        else
            if(m_camptr < 0)
            {
                m_camptr = m_viewpoints.Count - 1;
            }
        m_selectedviewpointlistname = m_viewpoints[m_camptr].m_listname;
        m_viewpoints[m_camptr].m_camera.enabled = true;
        m_currentcamera = m_viewpoints[m_camptr].m_camera;
        m_currentviewpoint = m_viewpoints[m_camptr];
    }

    /// <summary>
    /// Toggles between running and paused and resets the base time when running begins. m_showPlay
    /// is flipped by the caller, not here.
    /// </summary>
    private void OnPlay()
    {
        // From stopped, the smoke and wake objects are shown again per the toggles, because OnStop
        // hid them.
        if(m_runningmode == MODE_STOPPED) //stopped so start running
        {
            m_runningmode = MODE_RUNNING;
            m_runbaseTime = new DTime(m_currentTime);
            setEnabledSmokeForThings(true);
            setEnabledWakeForThings(true);
            setActiveSmokeForThings(m_showSmoke);
            setActiveWakeForThings(m_showWake);
        }
        else if(m_runningmode == MODE_PAUSED) //paused so start running
        {
            m_runningmode = MODE_RUNNING;
            m_runbaseTime = new DTime(m_currentTime);
            setEnabledSmokeForThings(true);
            setEnabledWakeForThings(true);
        }
        else
        {
            // Pausing stops the emitters but leaves existing particles visible.
            m_runningmode = MODE_PAUSED; //running so pause
            setEnabledSmokeForThings(false);
            setEnabledWakeForThings(false);
        }
    }

    /// <summary>
    /// Stop hides smoke and wake objects completely until Play shows them again, while pause only
    /// stops their emitters; the time returns to the start.
    /// </summary>
    private void OnStop()
    {
        m_runningmode = MODE_STOPPED;
        m_showPlay = true;

        // Stop hides the particle objects; Play from stopped shows them again.
        setActiveSmokeForThings(false);
        setActiveWakeForThings(false);

        this.setCurrentTime(m_startTime);
        m_sumelapsed = 0;
        bool updatemanual = false;
        // Poses the scene at the start time with no manual time step.
        StartCoroutine(updateModel(updatemanual));
    }

    /// <summary>
    /// −1 lies outside the slider range, so the first comparison always sees a change.
    /// </summary>
    float m_prevtimeslidervalue = -1;

    /// <summary>
    /// Reacts to slider movement: it skips a change made by setCurrentTime, pauses a running
    /// scenario, converts the slider position into a whole number of time steps from the start, and
    /// poses the scene there.
    /// </summary>
    private void sldTimeMouseDragged()
    {
        //avoids repeated calls when no change of slider value.
        if(m_timeslidervalue == m_prevtimeslidervalue)
        {
            return;
        }
        m_prevtimeslidervalue = m_timeslidervalue;
        // The skip flag absorbs exactly one change made from code.
        if(m_skipSldTimeChanged)
        {
            setSkipSldTimeChanged(false);
            return;
        }
        if(this.m_runningmode == MODE_RUNNING)
        {
            m_runningmode = MODE_PAUSED;
            m_showPlay = true;
        }
        DTime wstime;
        double xposition = m_timeslidervalue / m_NTIMESLIDERSTEPS;
        // The top and bottom 1% of the slider snap to the stop and start times.
        if(xposition > 0.99)
        {
            wstime = new DTime(m_stopTime);
        }
        else if(xposition < 0.01)
        {
            wstime = new DTime(m_startTime);
        }
        else
        {
            double timescale = TimeServer.Subtract(m_stopTime, m_startTime); //in days starting at 0.0
            long numintervals = TimeServer.NumIntervals(timescale, 1d, m_timeStepUnit);
            // The position is rounded to the nearest whole step. Example: 1000 intervals at
            // fraction 0.4004 give step 400.
            long intervalposn = (long)(xposition * numintervals + 0.5);
            double timepassed = intervalposn;

            wstime = TimeServer.AdjustedTimeC(m_startTime, timepassed, m_timeStepUnit);
        }
        // The slider itself set the time, so its value is not recomputed and the skip flag is not
        // set.
        this.setCurrentTimeFromSlider(wstime);
        bool updatemanual = false;
        StartCoroutine(updateModel(updatemanual));
        setSkipSldTimeChanged(false);
    }

    /// <summary>
    /// Per-node logging, off while the static flag m_isprintingnode is false.
    /// </summary>
    public static void DebugNodePrintLn(string str)
    {
        if(m_isprintingnode)
        {
            DebugPrintLn(str);
        }
    }

    /// <summary>
    /// Logs a line to the debug file, to the in-memory report shown in the debug window, and in the
    /// editor to the Unity console.
    /// </summary>
    public static void DebugPrintLn(string str)
    {
        DebugFilePrintLn(str);
        m_debugreport = m_debugreport + str + "\n";
        if(m_apptype == APPTYPE_EDITOR)
        {
            UnityEngine.Debug.Log(str);
        }
    }

    /// <summary>
    /// m_strdebug keeps the whole file log in memory, because each write rewrites the file from it.
    /// </summary>
    static bool m_isprintingnode = false;
    static String m_strdebug = string.Empty;

    /// <summary>
    /// Not used in the web player. Each call appends the line and then rewrites debugfile.txt in
    /// the working directory with everything logged so far, so each write costs more as the log
    /// grows.
    /// </summary>
    public static void DebugFilePrintLn(string str)
    {
        if(m_apptype == APPTYPE_WEBPLAYER)
        {
            return;
        }
        if(m_savedebugprint)
        {
            m_strdebug = m_strdebug + str + "\n";
            StreamWriter opdfile = new StreamWriter("debugfile.txt");
            opdfile.WriteLine(m_strdebug);
            opdfile.Close();
        }
    }

    /// <summary>
    /// Text shown in the debug window; Start clears it, and DebugPrintLn appends to it.
    /// </summary>
    public static string m_debugreport = "Debug report";
    static bool m_savedebugprint = true;

    /// <summary>
    /// Downloads a text file into m_filetext and returns nothing; run it as a coroutine and read
    /// the field after it finishes.
    /// </summary>
    private IEnumerator GetTextFromURLFile(string fpath)
    {
        WWW request = new WWW(fpath);
        while(!request.isDone)
        {
            yield return request;
        }
        m_filetext = request.text;
    }

    /// <summary>
    /// Trace buffer; when m_traceon is true, openTrace must be called before writelnTrace,
    /// writeTrace or dumpTrace, because the builder is null until then.
    /// </summary>
    public StringBuilder m_tracestring;  //for debugging trace report
    public bool m_traceon = true;     //for debugging trace report

    /// <summary>
    /// Starts a fresh trace, dropping any earlier content, with a header line.
    /// </summary>
    public void openTrace()
    {
        if(m_traceon)
        {
            m_tracestring = new StringBuilder();
            writelnTrace("Trace:\n======");
        }
    }

    /// <summary>
    /// Appends a line with a newline; writeTrace appends without one.
    /// </summary>
    public void writelnTrace(string str)
    {
        if(m_traceon)
        {
            m_tracestring.Append(str + "\n");
        }
    }

    public void writeTrace(string str)
    {
        if(m_traceon)
        {
            m_tracestring.Append(str);
        }
    }

    /// <summary>
    /// Writes the whole trace to trace_u3d.txt in the working directory, replacing any earlier
    /// file.
    /// </summary>
    public void dumpTrace()
    {
        if(m_traceon)
        {
            using(StreamWriter tracefile = new StreamWriter("trace_u3d.txt"))
            {
                tracefile.Write(m_tracestring.ToString());
            }
        }
    }
}
