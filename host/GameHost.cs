// The start: Unity's part and the player's part. It registers the two scenes, loads the first,
// and runs frames while it takes the player's commands (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using static UnityEngine.Purchasing.IAPButton;
using UnityEngine.UI;
using UnityStandIn;

namespace Host
{
    /// <summary>
    /// Drives the game from a command script. Start sets up the engine and loads scene 0, and
    /// Execute runs one line at a time, advancing frames after each input. The finding helpers at
    /// the end walk the active scene's hierarchy for Click, hold and Show.
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// Index of the scene last reported. The value -1 matches no scene, so the first load after
        /// Start is always printed.
        /// </summary>
        private static int lastScene = -1;

        /// <summary>
        /// Host lines go to the same writer as Engine.Out, so they stay in order with anything else
        /// written there.
        /// </summary>
        public static TextWriter Out { get { return Engine.Out; } }

        /// <summary>Starts the player on a data folder (persistentDataPath) and loads the loading screen.</summary>
        public static void Start(string dataFolder, bool development)
        {
            // Every engine setting is assigned after Reset and before Scenes.Register and
            // LoadScene(0). The first scene is therefore built with the data folder, the build
            // flag and the bundle identifier already in place.
            Engine.Reset();
            Engine.DataPath = dataFolder;
            Engine.DevelopmentBuild = development;
            Engine.Identifier = MonetizationManager.VELVEZO_BUNDLE_ID;
            Scenes.Register();
            // Resetting this lets scene 0's load be printed even when Start runs a second time.
            lastScene = -1;
            Engine.LoadScene(0);
            ReportScene();
        }

        /// <summary>Runs frames until the scene with this index is loaded, at most the given time.</summary>
        public static void RunUntilScene(int index, float maxSeconds)
        {
            // Time is counted in frames of Engine.FrameTime, not wall time. The loop ends when the
            // wanted index is active, the player has quit, or maxSeconds worth of frames have run;
            // for example, 2 seconds at a 0.02 frame time allows up to 100 frames.
            for (float t = 0f; t < maxSeconds && Engine.ActiveSceneIndex != index && !Engine.QuitRequested; t += Engine.FrameTime)
                Frames(1);
        }

        public static void Frames(int count)
        {
            // A quit request cuts the batch short, so no frames run after the game asked to close.
            for (int i = 0; i < count && !Engine.QuitRequested; i++)
            {
                Engine.Frame();
                // Checked after every frame, so a scene change in the middle of a batch is
                // reported at the frame where it happened.
                ReportScene();
            }
        }

        private static void ReportScene()
        {
            // Only a change of the active index prints, so many frames in one scene produce no
            // output.
            if (Engine.ActiveSceneIndex == lastScene)
                return;
            lastScene = Engine.ActiveSceneIndex;
            Out.WriteLine("[host] scene " + lastScene + " (" + Engine.ActiveSceneName + ") loaded");
        }

        /// <summary>Runs one command line; false once the player quits.</summary>
        public static bool Execute(string line)
        {
            // Null separators with RemoveEmptyEntries split on any whitespace and drop runs of it,
            // so extra spaces between words change nothing.
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # act as script comments and keep the run going.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            // Everything after the command word, rejoined with single spaces. It is null when
            // there is none, which Seconds reads as one second.
            string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
            try
            {
                switch (words[0])
                {
                    case "wait":
                        // The small epsilon keeps float error from adding a frame. With a frame
                        // time of 0.02, "wait 0.5" may compute as 25.00001; minus 1e-4 that is
                        // about 24.9999, and Ceiling gives 25 frames rather than 26.
                        Frames((int)Math.Ceiling(Seconds(arg) / Engine.FrameTime - 1e-4));
                        break;
                    case "frames":
                        // A missing count makes int.Parse throw, which ends in the catch below as
                        // a printed error.
                        Frames(int.Parse(arg, CultureInfo.InvariantCulture));
                        break;
                    case "click":
                        // The target stays one word and the rest becomes its argument, so "click
                        // MainMenuUIController.ShowPopup TrajectoryPopup" calls ShowPopup with
                        // "TrajectoryPopup". The frame after it lets the click take effect.
                        Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                        Frames(1);
                        break;
                    case "hold":
                        // Presses the first active, enabled JumpButtonController for the given
                        // seconds (one second when none is given). It then releases the button and
                        // runs one more frame so the release is processed.
                        GameObject button = Find<JumpButtonController>(true)?.gameObject ?? throw new InvalidOperationException("no jump button");
                        Engine.PointerDown(button);
                        Frames((int)Math.Ceiling(Seconds(arg) / Engine.FrameTime - 1e-4));
                        Engine.PointerUp(button);
                        Frames(1);
                        break;
                    case "back":
                        Engine.PressKey(KeyCode.Escape);
                        Frames(1);
                        break;
                    case "key":
                        // Key names parse case-insensitively against KeyCode.
                        Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                        Frames(1);
                        break;
                    case "ads":
                        // Parses the ShowResult name case-insensitively and passes it to
                        // Advertisement.SetNextResult. No frame runs here.
                        Advertisement.SetNextResult((ShowResult)Enum.Parse(typeof(ShowResult), arg, true));
                        break;
                    case "buy":
                        Buy(arg);
                        Frames(1);
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        // Returns false directly, so "quit" ends the script even if the engine
                        // never requested a quit.
                        return false;
                    default:
                        Out.WriteLine("[host] unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failing command is printed with its line and the script goes on. A bad
                // parse, a refused click and a missing object all land here.
                Out.WriteLine("[host] " + line.Trim() + ": " + e.Message);
            }
            // The script also stops when the game itself requested a quit during this command's
            // frames.
            return !Engine.QuitRequested;
        }

        /// <summary>
        /// No argument means one second. The invariant culture makes "0.5" parse the same under any
        /// locale.
        /// </summary>
        private static float Seconds(string arg) { return float.Parse(arg ?? "1", CultureInfo.InvariantCulture); }

        #region Commands
        /// <summary>A button's OnClick as the scene wires it: a public method of the active component of that type.
        /// Only a button the scene holds is pressed, while it is on screen and enabled.</summary>
        private static void Click(string target, string arg)
        {
            // Rebuilds the exact text the scene registered, so a click matches only a button whose
            // OnClick is that method with that argument.
            string click = target + (arg == null ? "" : " " + arg);
            // Two checks with separate messages: first whether the scene has such a button at all,
            // then whether one of them can be pressed now.
            if (!Scenes.Buttons.Exists(b => b.Click == click))
                throw new InvalidOperationException("refused: no button of the scene does that");
            // A button can be pressed when its holder is active in the hierarchy and its Button is
            // interactable; a holder without a Button counts as enabled. Its cover, the disabled
            // look-alike, must also not be active.
            if (!Scenes.Buttons.Exists(b => b.Click == click && b.Holder != null && b.Holder.activeInHierarchy
                && (b.Holder.GetComponent<Button>()?.interactable ?? true) && !(b.Cover != null && b.Cover.activeInHierarchy)))
                throw new InvalidOperationException("refused: its button is not on screen or not enabled");
            // Object:Type.Method picks one of several buttons of a type, such as a shop tile.
            int colon = target.IndexOf(':');
            string objectName = colon < 0 ? null : target.Substring(0, colon);
            int dot = target.LastIndexOf('.');
            // For example, "Tile_FATBUNNY:ShopBunnyController.OnClick" gives object Tile_FATBUNNY,
            // type ShopBunnyController and method OnClick. With no colon, colon is -1, so the type
            // name starts at index 0.
            string typeName = target.Substring(colon + 1, dot - colon - 1), methodName = target.Substring(dot + 1);
            // Types are looked up by plain name in the assembly that holds GameManager.
            Type type = typeof(GameManager).Assembly.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
            // Without an object name, the first active, enabled component of the type in hierarchy
            // order is used. With a name, the object is found even while inactive, so the activity
            // check below is what refuses it.
            Component component = objectName == null ? Find(type, true) : FindObject(objectName)?.GetComponent(type);
            if (component == null || !component.gameObject.activeInHierarchy)
                throw new InvalidOperationException("no active " + target.Substring(0, dot) + " on screen");
            // Takes the first public instance method of that name that can be called with the one
            // given argument, or with none. That means at most one required parameter when there
            // is an argument (and none without one), and at least one parameter to receive an
            // argument.
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= (arg == null ? 0 : 1) && m.GetParameters().Length >= (arg == null ? 0 : 1))
                .FirstOrDefault() ?? throw new ArgumentException("no method " + target + (arg == null ? "()" : "(" + arg + ")"));
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                values[i] = i == 0 && arg != null ? Convert(arg, parameters[0].ParameterType) : parameters[i].DefaultValue;
            Out.WriteLine("[host] click " + target + (arg == null ? "" : " " + arg));
            Engine.Guard(() => method.Invoke(component, values));
        }

        /// <summary>
        /// Turns the click's text argument into the parameter's type. Enum names parse
        /// case-insensitively, and GameObject and Component parameters are found by object name.
        /// Anything else goes through ChangeType, so "false" becomes the bool false and "2" the int
        /// 2.
        /// </summary>
        private static object Convert(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(GameObject))
                return FindObject(text) ?? throw new ArgumentException("no object " + text);
            if (typeof(Component).IsAssignableFrom(type))
                return FindObject(text)?.GetComponent(type) ?? throw new ArgumentException("no " + type.Name + " on " + text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The IAP button for a product: the store's answer goes to GameManager as the button's events do.</summary>
        private static void Buy(string productId)
        {
            string prefix = MonetizationManager.VELVEZO_BUNDLE_ID + ".";
            // A bare product id gets the bundle prefix, so "premiumbunny1" becomes the bundle id
            // followed by ".premiumbunny1". An id that already carries the prefix passes
            // unchanged.
            string id = productId.StartsWith(prefix) ? productId : prefix + productId;
            // The purchase callbacks belong to GameManager, so the command is refused while no
            // GameManager instance exists.
            GameManager game = GameManager.Instance ?? throw new InvalidOperationException("no store button on this screen");
            // FullfillPurchase and HandleFailedPurchase are passed as the success and failure
            // callbacks, as the button's events would pass them.
            Engine.Guard(() => IAPButtonStoreManager.Instance.InitiatePurchase(id, game.FullfillPurchase, game.HandleFailedPurchase));
        }

        /// <summary>What the player sees: the screen in use and its texts, the bunny, the score, the carrots, the mountain.</summary>
        private static void Show()
        {
            Out.WriteLine("scene: " + Engine.ActiveSceneName);
            IUIController active = UIManager.Instance?.ActiveUI;
            // The active UI is searched for Text children only when it is a Component; otherwise
            // only its name is printed.
            Component screen = active as Component;
            Out.WriteLine("screen: " + (active == null ? "none" : active.Name));
            if (screen != null)
                foreach (Text text in screen.GetComponentsInChildren<Text>())
                    if (!string.IsNullOrEmpty(text.text))
                        Out.WriteLine("  " + text.name + ": " + text.text);
            PlayerController player = PlayerController.instance;
            // Each value goes through Read, so a missing manager or player prints "?" instead of
            // cutting the report short. The position is added only when a player exists.
            Out.WriteLine("bunny: " + Read(() => BunniesManager.Instance.SelectedBunny.name) + ", " + Read(() => player.State)
                + (player != null ? " at " + player.transform.position : ""));
            // The mountain is shown one-based: index 0 prints as mountain 1.
            Out.WriteLine("score: " + Read(() => player.Score) + "  carrots: " + Read(() => PlayerDataManager.Instance.Carrots)
                + "  mountain: " + Read(() => WorldManager.Instance.CurrentMountainInPlay.Index + 1));
        }

        private static string Read<T>(Func<T> read)
        {
            // Any exception, including a NullReferenceException from an absent instance, becomes
            // "?".
            try { return read().ToString(); }
            catch (Exception) { return "?"; }
        }
        #endregion

        #region Finding scene objects
        public static T Find<T>(bool activeOnly) where T : Component { return (T)Find(typeof(T), activeOnly); }

        public static Component Find(Type type, bool activeOnly)
        {
            // activeOnly requires the object to be active in the hierarchy and, for a Behaviour,
            // enabled. Components that are not Behaviours, such as a Transform, have no enabled
            // flag and pass.
            foreach (GameObject go in AllObjects())
                if (!activeOnly || go.activeInHierarchy)
                {
                    Component c = go.GetComponent(type);
                    if (c != null && (!(c is Behaviour b) || b.enabled || !activeOnly))
                        return c;
                }
            // The first match in depth-first hierarchy order wins, or null when nothing matches.
            return null;
        }

        /// <summary>Any object of the scene by name, active or not.</summary>
        public static GameObject FindObject(string name)
        {
            // Matches by exact name in the same walk order, so duplicate names resolve to the
            // earliest object.
            return AllObjects().FirstOrDefault(go => go.name == name);
        }

        private static IEnumerable<GameObject> AllObjects()
        {
            // Roots are pushed in reverse so the first root pops first.
            var stack = new Stack<Transform>(Engine.SceneRoots.Reverse().Select(go => go.transform));
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                // Children are pushed last to first so child 0 is visited next, giving a pre-order
                // walk in hierarchy order. The walk is lazy, so FirstOrDefault stops at the first
                // hit.
                for (int i = t.childCount - 1; i >= 0; i--)
                    stack.Push(t.GetChild(i));
            }
        }
        #endregion
    }
}
