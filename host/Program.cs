// The host does the Unity engine's part and no more: it builds the scene (one stand-in object for
// each scene behaviour), runs the lifecycle messages frame by frame, and turns the commands of a
// file (or standard input) into the clicks, typing and calls a player and the scene would make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Static state here outlives each command line. The failure flag, the hovered object and the last
/// result all carry over, so a script's later commands can build on earlier ones.
/// </summary>
public static class Program
{
    /// <summary>
    /// The behaviours the game's scene holds, in the order the scene creates them; "closed " marks a
    /// panel the scene holds inactive until the player opens it, "Canvas/" one that sits under the
    /// scene's canvas.
    /// </summary>
    static readonly string[] SceneBehaviours =
    {
        "StreamingAssetManager",
        "LoadingTipController",
        "TooltipManager",
        "MapEditorController",
        "PortraitManager",
        "closed Canvas/DepartmentTable",
        "closed Canvas/HospitalManagementDepartmentStatisticsController",
        "closed Canvas/DressCodePanelController",
        "PrestigeNameGaugeController",
        "PrefabManager",
        "ViewModeController",
        "CameraController",
        "closed Canvas/EmployeesTable",
        "closed Canvas/PatientsTable",
        "closed Canvas/CharacterPanelController",
        "closed Canvas/ConfirmCloseDepartmentPanelController",
        "closed Canvas/DepartmentManagementLogisticsHybridController",
        "MapEditorUIController",
        "InspectorDebugController",
        "InGameMenuController",
        "closed Canvas/ExaminationsPanelController",
        "closed Canvas/DiagnosesTable",
        "closed Canvas/HardCoreModePanelController",
        "LogisticsUIController",
        "closed Canvas/DoctorModePanelController",
    };

    /// <summary>
    /// The lists of objects the scene's panels and prefabs hold, with their lengths.
    /// </summary>
    static readonly string[] SceneLists =
    {
        "HiringPanelController.m_doctorCharacters 4",
        "HiringPanelController.m_doctorCharactersBackGround 4",
        "HiringPanelController.m_nurseCharacters 4",
        "HiringPanelController.m_nurseCharactersBackGround 4",
        "HiringPanelController.m_technologistCharacters 6",
        "HiringPanelController.m_technologistCharactersBackGround 6",
        "HiringPanelController.m_administationCharacters 1",
        "HiringPanelController.m_administationCharactersBackGround 1",
        "LogisticsWorkspacePanelController.m_dayRoles 5",
        "LogisticsWorkspacePanelController.m_nightRoles 5",
    };

    /// <summary>
    /// The children that an object of the scene's panels and prefabs (by the field that points at
    /// it) or of the scene (by its behaviour) holds, by the component each child holds, in order.
    /// </summary>
    static readonly string[] SceneChildren =
    {
        "EmployeesTable Text",
        "DepartmentTable Text",
        "DiagnosesTable Text",
        "CharacterPanelController.m_prefabTabButton Image Image IconButtonController",
    };

    /// <summary>
    /// The panel of the scene, by its behaviour, that a field of the scene's panels points at.
    /// </summary>
    static readonly string[] ScenePanelLinks =
    {
        "DepartmentManagementLogisticsHybridController.m_confirmCloseDepartmentPanel ConfirmCloseDepartmentPanelController",
        "DepartmentManagementLogisticsHybridController.m_dressCodePanel DressCodePanelController",
        "DepartmentManagementLogisticsHybridController.m_tableStaff EmployeesTable",
        "DepartmentManagementLogisticsHybridController.m_tablePatients PatientsTable",
        "CharacterPanelController.m_patientsTable PatientsTable",
        "EmployeesTable.m_characterPanelController CharacterPanelController",
        "PatientsTable.m_characterPanelController CharacterPanelController",
        "LogisticsUIController.m_characterPanel CharacterPanelController",
        "DoctorModePanelController.m_hardCoreModePanel HardCoreModePanelController",
        "MapEditorUIController.m_logisticsPanel DepartmentManagementLogisticsHybridController",
        "HiringPanelController.m_panel HiringPanelController",
    };

    /// <summary>
    /// The sub-panels of the scene's panels that the scene holds inactive until the game opens them.
    /// </summary>
    static readonly string[] SceneClosedChildren =
    {
        "DepartmentManagementLogisticsHybridController.m_selectChiefDoctorPanel",
        "HiringPanelController.m_characterEditor",
        "HiringPanelController.m_characterEditorPanel",
    };

    /// <summary>
    /// The values the scene's inspector gives the fields of its behaviours.
    /// </summary>
    static readonly string[] SceneValues = { "Blinker.m_blinkTime 0.5", "Blinker.m_blinkSizePercent 20" };

    /// <summary>
    /// The components the game adds to objects itself at run time, which the scene never holds.
    /// </summary>
    static readonly string[] RunTimeComponents = { "TableController" };

    /// <summary>
    /// FindType searches these in order: the game's assembly, then the engine's, then the core
    /// library. A name found in an earlier assembly wins.
    /// </summary>
    static readonly Assembly[] Assemblies = { typeof(StreamingAssetManager).Assembly, typeof(GameObject).Assembly, typeof(object).Assembly };

    /// <summary>
    /// Set by any failed command or lifecycle message and never cleared, so one error anywhere
    /// makes Main return 1.
    /// </summary>
    static bool sm_failed;

    /// <summary>
    /// The object the pointer is on now; Hover sends it the exit before entering another.
    /// </summary>
    static GameObject sm_hovered;

    /// <summary>What the last call returned, named `_` in a path.</summary>
    static object sm_result;

    /// <summary>
    /// Each line runs in its own try, so a failing command prints an error line and the next
    /// command still runs.
    /// </summary>
    public static int Main(string[] args)
    {
        // Invariant culture makes numbers parse and print the same on every machine; for example,
        // 0.5 keeps its dot.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The first argument names a script file; with none, commands come from standard input.
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        // The scene exists before the first command, but no Awake or Start runs until a frames
        // command.
        BuildScene();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Lines are trimmed first, so indented blank lines and indented # comments are skipped
            // too.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                sm_failed = true;
                // Calls made through reflection wrap the game's exception in
                // TargetInvocationException; unwrapping it prints the game's own exception type
                // and message.
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Console.WriteLine("error: " + line + ": " + inner.GetType().Name + ": " + inner.Message);
                Console.Error.WriteLine(inner.StackTrace);
            }
        }
        // The engine writes the preferences when the application quits.
        PlayerPrefs.Save();
        // Exit code 1 if anything failed during the run, else 0.
        return sm_failed ? 1 : 0;
    }

    /// <summary>
    /// Makes the scene's objects, then builds each scene behaviour on its object, but for one kept
    /// from the scene before (DontDestroyOnLoad).
    /// </summary>
    public static void BuildScene()
    {
        // Each entry is a key, a space, then a value; for example,
        // "HiringPanelController.m_dayRoles 5" stores 5 under that key. Assigning by index lets a
        // rebuild after a scene load overwrite entries instead of throwing on duplicate keys.
        foreach (string entry in SceneLists)
        {
            GameObject.sm_sceneListSizes[entry.Split(' ')[0]] = int.Parse(entry.Split(' ')[1]);
        }
        // UnionWith keeps the set free of duplicates when BuildScene runs again.
        GameObject.sm_runTimeComponents.UnionWith(RunTimeComponents.Select(FindType));
        foreach (string entry in SceneChildren)
        {
            // The first word is the key; each later word is turned into a type, keeping the order
            // the children are made in.
            GameObject.sm_sceneChildren[entry.Split(' ')[0]] = entry.Split(' ').Skip(1).Select(FindType).ToArray();
        }
        foreach (string entry in ScenePanelLinks)
        {
            GameObject.sm_scenePanelLinks[entry.Split(' ')[0]] = entry.Split(' ')[1];
        }
        foreach (string entry in SceneValues)
        {
            GameObject.sm_sceneValues[entry.Split(' ')[0]] = entry.Split(' ')[1];
        }
        GameObject.sm_sceneClosedChildren.UnionWith(SceneClosedChildren);
        // Cleared so the map holds only this build's objects; kept objects are put back in the
        // loop below.
        GameObject.sm_scenePanels.Clear();
        // Each build makes a fresh Canvas object to parent the "Canvas/" entries.
        GameObject canvas = new GameObject("Canvas");
        foreach (string entry in SceneBehaviours)
        {
            string name = BehaviourName(entry);
            // A behaviour whose object was kept by DontDestroyOnLoad survived the last load, so
            // its object is reused instead of making a second one.
            MonoBehaviour kept = MonoBehaviour.sm_live.Find(b => b.GetType().Name == name && b.gameObject.m_dontDestroyOnLoad);
            if (kept != null)
            {
                GameObject.sm_scenePanels[name] = kept.gameObject;
                continue;
            }
            // Only "Canvas/" entries get the canvas as parent; the others are roots.
            GameObject gameObject = GameObject.NewStandInChild(name, entry.Contains("Canvas/") ? canvas.transform : null);
            // "closed " objects start inactive, so Frame gives their behaviours no Awake or Start
            // until something activates them.
            gameObject.SetActive(!entry.StartsWith("closed "));
            // The object's listed children are made before any behaviour is added.
            GameObject.AddSceneChildren(name, gameObject.transform);
            GameObject.sm_scenePanels[name] = gameObject;
        }
        // Components are added in a second pass, so every scene object already exists, with its
        // parent and children, when the first behaviour is added. Kept objects already carry
        // theirs and are skipped.
        foreach (string name in SceneBehaviours.Select(BehaviourName))
        {
            if (!GameObject.sm_scenePanels[name].m_dontDestroyOnLoad)
            {
                GameObject.sm_scenePanels[name].AddComponent(FindType(name));
            }
        }
    }

    static string BehaviourName(string entry)
    {
        // Strips both markers; for example, "closed Canvas/DepartmentTable" becomes
        // "DepartmentTable".
        return entry.Replace("closed ", "").Replace("Canvas/", "");
    }

    public static void Run(string line)
    {
        // Runs of spaces split as one. rest rejoins the third word onward with single spaces, so
        // "set A.m_x John  Smith" gives "John Smith".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 2 ? string.Join(" ", words.Skip(2)) : null;
        switch (words[0])
        {
            case "frames":
                // "frames 3" runs three frames; zero or a negative count runs none.
                for (int i = int.Parse(words[1]); i > 0; i--)
                {
                    Frame();
                }
                break;
            case "click":
                Click(Resolve(words[1]));
                break;
            case "call":
                Call(words[1], words.Skip(2).ToArray());
                break;
            case "hover":
                // "hover" with no target only moves the pointer off the last hovered object.
                Hover(words.Length > 1 ? Resolve(words[1]) : null);
                break;
            case "set":
                Set(words[1], rest ?? "");
                break;
            case "show":
                Show(FindBehaviour(words[1]).gameObject);
                break;
            case "get":
                Console.WriteLine(Format(Resolve(words[1])));
                break;
            case "mouse":
                // "mouse x y" leaves the button argument null; a fourth word passes true only if
                // it is "down", and false for any other word.
                Input.SetMouse(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), words.Length > 3 ? words[3] == "down" : (bool?)null);
                break;
            default:
                throw new ArgumentException("unknown command");
        }
    }

    /// <summary>
    /// One frame: Awake and Start for behaviours that became active, then Update on every active
    /// behaviour.
    /// </summary>
    static void Frame()
    {
        // A load the game asked for runs at the start of the next frame, before any message.
        if (SceneManager.sm_sceneToLoad != null)
        {
            LoadScene();
        }
        // The loops walk a copy, so behaviours added during this frame's messages wait for the
        // next frame.
        List<MonoBehaviour> live = MonoBehaviour.sm_live.ToList();
        foreach (MonoBehaviour behaviour in live)
        {
            if (behaviour != null && behaviour.gameObject.activeInHierarchy && behaviour.enabled && !behaviour.m_started)
            {
                // Each behaviour gets Awake, OnEnable and Start back to back, before the next
                // behaviour in live order gets any. A behaviour on an inactive object stays
                // unstarted until its object becomes active.
                if (!behaviour.m_awoken)
                {
                    behaviour.m_awoken = true;
                    Send(behaviour, "Awake");
                    Send(behaviour, "OnEnable");
                }
                behaviour.m_started = true;
                Send(behaviour, "Start");
            }
        }
        // Behaviours started in the first loop are already marked started, so they get their first
        // Update in this same frame.
        foreach (MonoBehaviour behaviour in live)
        {
            if (behaviour != null && behaviour.gameObject.activeInHierarchy && behaviour.enabled && behaviour.m_started)
            {
                Send(behaviour, "Update");
            }
        }
        // Input's per-frame state is ended only after every Update has run.
        Input.EndFrame();
    }

    /// <summary>
    /// Sends a lifecycle message; as Unity does, an exception is printed and the frame goes on
    /// with the other behaviours.
    /// </summary>
    static void Send(MonoBehaviour behaviour, string message)
    {
        try
        {
            behaviour.SendLifecycle(message);
        }
        catch (Exception e)
        {
            // A failing message still fails the run, but the loop in Frame goes on.
            sm_failed = true;
            Console.WriteLine("error: " + behaviour.GetType().Name + "." + message + ": " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e.StackTrace);
        }
    }

    /// <summary>
    /// A scene load the game asked for: every object not kept across loads goes, and the scene is
    /// built again.
    /// </summary>
    static void LoadScene()
    {
        // Cleared before rebuilding, so this request runs only once.
        SceneManager.sm_sceneToLoad = null;
        // A copy of the live list is walked because this loop destroys objects.
        foreach (MonoBehaviour behaviour in MonoBehaviour.sm_live.ToArray())
        {
            // The walk climbs to the root, and the whole hierarchy goes with the root unless the
            // root is kept across loads.
            Transform root = behaviour.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            if (!root.gameObject.m_dontDestroyOnLoad)
            {
                UnityEngine.Object.DestroyImmediate(root.gameObject);
            }
        }
        BuildScene();
    }

    static GameObject ObjectOf(object target)
    {
        // Gives the GameObject itself, or a component's object, or null for anything else.
        return target as GameObject ?? (target as UnityEngine.Component)?.gameObject;
    }

    /// <summary>
    /// Sends a click to the object's click handlers: its Button, IconButtonController...; as Unity
    /// does, none on an inactive object, and none to a disabled one.
    /// </summary>
    static void Click(object target)
    {
        // An object with no click handler is a script error, checked even when the object is
        // inactive.
        List<IPointerClickHandler> handlers = ObjectOf(target).Components.OfType<IPointerClickHandler>().ToList();
        if (handlers.Count == 0)
        {
            throw new ArgumentException("nothing to click");
        }
        // An inactive object with handlers takes the click silently and nothing happens.
        if (ObjectOf(target).activeInHierarchy)
        {
            // Disabled Behaviour handlers are skipped; handlers that are not Behaviours always get
            // the click. Pointer data is passed as null.
            handlers.Where(h => !(h is Behaviour b) || b.enabled).ToList().ForEach(h => h.OnPointerClick(null));
        }
    }

    /// <summary>Moves the pointer off the last hovered object and onto this one (none if null).</summary>
    static void Hover(object target)
    {
        if (sm_hovered != null)
        {
            // Hovering the same object twice sends it an exit and then an enter again.
            sm_hovered.Components.OfType<IPointerExitHandler>().ToList().ForEach(h => h.OnPointerExit(null));
        }
        sm_hovered = ObjectOf(target);
        if (sm_hovered != null)
        {
            sm_hovered.Components.OfType<IPointerEnterHandler>().ToList().ForEach(h => h.OnPointerEnter(null));
        }
    }

    /// <summary>
    /// The path is split at its last dot into the owner and the method; for example,
    /// "A.sm_instance.Foo" resolves A.sm_instance and calls Foo.
    /// </summary>
    static void Call(string path, string[] args)
    {
        int dot = path.LastIndexOf('.');
        object owner = Resolve(path.Substring(0, dot), out Type ownerType);
        string name = path.Substring(dot + 1);
        // A candidate must accept the argument count once optional parameters are counted. Among
        // candidates, the one with the fewest non-string parameters wins, so with one argument
        // Foo(string) beats Foo(int).
        MethodInfo method = ownerType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
            .OrderBy(m => m.GetParameters().Count(p => p.ParameterType != typeof(string)))
            .FirstOrDefault() ?? throw new MissingMethodException(ownerType.Name, name);
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            // Parameters without a script argument take their declared defaults.
            values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        }
        // Static methods are invoked with no instance, even when the owner path gave one.
        object result = method.Invoke(method.IsStatic ? null : owner, values);
        if (method.ReturnType != typeof(void))
        {
            // Only a non-void result replaces `_`; a void call leaves the previous result in
            // place.
            sm_result = result;
            Console.WriteLine(Format(result));
        }
    }

    static void Set(string path, string value)
    {
        int dot = path.LastIndexOf('.');
        object owner = Resolve(path.Substring(0, dot), out Type ownerType);
        string name = path.Substring(dot + 1);
        // The current value is read first, which also throws if the member is missing.
        object current = Member(owner, ownerType, name, out Type type);
        GameObject gameObject = ObjectOf(current);
        // If the member is an object, or a component whose object holds an InputField, the text is
        // typed into that field, as a player would, instead of assigning the member.
        InputField field = gameObject != null ? gameObject.GetComponent<InputField>() : null;
        if (field != null)
        {
            field.text = value;
            return;
        }
        // The first member by that name is assigned: a field directly, otherwise a property.
        MemberInfo member = ownerType.GetMember(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)[0];
        if (member is FieldInfo f)
        {
            f.SetValue(owner, Convert(value, f.FieldType));
        }
        else
        {
            ((PropertyInfo)member).SetValue(owner, Convert(value, ((PropertyInfo)member).PropertyType));
        }
    }

    /// <summary>Prints each active Text under the object, with its path.</summary>
    static void Show(GameObject gameObject, string path = null)
    {
        // Each level's own active flag is checked, so an inactive object hides its whole subtree.
        if (!gameObject.activeSelf)
        {
            return;
        }
        // Paths join object names with "/", printed as "Parent/Child: text".
        path = path == null ? gameObject.name : path + "/" + gameObject.name;
        foreach (Text text in gameObject.Components.OfType<Text>())
        {
            Console.WriteLine(path + ": " + text.text);
        }
        foreach (Transform child in gameObject.transform)
        {
            Show(child.gameObject, path);
        }
    }

    static object Resolve(string path)
    {
        return Resolve(path, out Type type);
    }

    /// <summary>
    /// Walks Type[i].member[j].member... from a scene behaviour or a class's static members.
    /// </summary>
    static object Resolve(string path, out Type type)
    {
        // The head may carry an index, "Type[1]", to choose the second live behaviour of that
        // type.
        string[] parts = path.Split('.');
        int first = 1;
        string head = parts[0];
        int index = ParseIndex(ref head);
        // `_` starts from the last call's result and takes that result's runtime type.
        Type headType = head == "_" ? sm_result?.GetType() : FindType(head);
        // If the head names no type, following parts are joined until one does, so
        // namespace-qualified names such as "GLib.XML.AnimModelInstance" resolve.
        while (headType == null && first < parts.Length)
        {
            head = head + "." + parts[first++];
            headType = FindType(head);
        }
        object current = head == "_" ? sm_result : null;
        type = headType ?? throw new ArgumentException("no type " + parts[0]);
        // Behaviour types start from a live instance; other types start with no owner, so only
        // static members can be read.
        if (current == null && typeof(MonoBehaviour).IsAssignableFrom(headType))
        {
            current = FindBehaviour(parts[0]);
        }
        for (int i = first; i < parts.Length; i++)
        {
            string name = parts[i];
            int itemIndex = ParseIndex(ref name);
            // After an index, the type comes from the element. Otherwise it comes from the runtime
            // value, so members of derived types are found; a null value keeps the declared type.
            // For example, "HiringPanelController.m_nurseCharacters[2]" reads the list, then its
            // third item.
            current = Member(current, type, name, out type);
            if (itemIndex >= 0)
            {
                current = Index(current, itemIndex);
                type = current?.GetType() ?? typeof(object);
            }
            else if (current != null)
            {
                type = current.GetType();
            }
        }
        return current;
    }

    static object Member(object owner, Type ownerType, string name, out Type type)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        // Base types are walked one by one, because asking a derived type for NonPublic members
        // leaves out private ones declared in its bases.
        for (Type t = ownerType; t != null; t = t.BaseType)
        {
            // At each level, a field is tried first, then a property without indexers, then a
            // parameterless method.
            FieldInfo field = t.GetField(name, flags);
            if (field != null)
            {
                type = field.FieldType;
                return field.GetValue(field.IsStatic ? null : owner);
            }
            PropertyInfo property = t.GetProperty(name, flags);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                type = property.PropertyType;
                return property.GetValue(property.GetMethod.IsStatic ? null : owner);
            }
            MethodInfo method = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
            if (method != null)
            {
                type = method.ReturnType;
                // A parameterless method is called, and its return value becomes the step's value.
                return method.Invoke(method.IsStatic ? null : owner, null);
            }
        }
        throw new MissingMemberException(ownerType.Name, name);
    }

    static object Index(object collection, int index)
    {
        // Lists are indexed directly; other sequences are enumerated up to the item. Either way,
        // an index out of range throws.
        if (collection is IList list)
        {
            return list[index];
        }
        return ((IEnumerable)collection).Cast<object>().ElementAt(index);
    }

    static int ParseIndex(ref string name)
    {
        // "m_roles[3]" leaves "m_roles" in name and returns 3; a name without a bracket returns -1
        // and is left as it is.
        int open = name.IndexOf('[');
        if (open < 0)
        {
            return -1;
        }
        int index = int.Parse(name.Substring(open + 1, name.IndexOf(']') - open - 1));
        name = name.Substring(0, open);
        return index;
    }

    static MonoBehaviour FindBehaviour(string name)
    {
        int index = ParseIndex(ref name);
        Type type = FindType(name);
        // IsInstanceOfType also matches subclasses. Results keep live-list order, and no index
        // means the first match.
        List<MonoBehaviour> found = MonoBehaviour.sm_live.Where(b => type.IsInstanceOfType(b)).ToList();
        if (found.Count == 0)
        {
            throw new ArgumentException("no live " + name);
        }
        return found[Math.Max(index, 0)];
    }

    static Type FindType(string name)
    {
        foreach (Assembly assembly in Assemblies)
        {
            // The full name is tried first, then the simple name of a non-nested type. The first
            // assembly with a match wins, and null means none has one.
            Type type = assembly.GetType(name) ?? assembly.GetTypes().FirstOrDefault(t => t.Name == name && !t.IsNested);
            if (type != null)
            {
                return type;
            }
        }
        return null;
    }

    static object Convert(string text, Type type)
    {
        // A delegate is given as "Path.Method". The method is bound to the object the path
        // resolves to, or looked up as a static method on the type when that object is null.
        if (typeof(Delegate).IsAssignableFrom(type) && text != "null")
        {
            // A method given by path, bound to its object as a scene's event is.
            int dot = text.LastIndexOf('.');
            object owner = Resolve(text.Substring(0, dot), out Type ownerType);
            return owner == null ? Delegate.CreateDelegate(type, ownerType, text.Substring(dot + 1)) : Delegate.CreateDelegate(type, owner, text.Substring(dot + 1));
        }
        // Strings and objects take the text as it is, so "null" stays the four letters for a
        // string parameter.
        if (type == typeof(string) || type == typeof(object))
        {
            return text;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, text);
        }
        if (type == typeof(Type))
        {
            return FindType(text);
        }
        // For the remaining types, "null" gives null.
        if (text == "null")
        {
            return null;
        }
        // Other non-primitive types treat the text as a path to a value, then apply an implicit
        // conversion if one fits.
        if (!type.IsPrimitive && type != typeof(decimal))
        {
            return Assignable(Resolve(text), type);
        }
        // Primitives parse in invariant culture; for example, "3" gives an int and "0.5" a float.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The value itself, or its implicit conversion to the type, as C# would apply it.</summary>
    static object Assignable(object value, Type type)
    {
        // A null, or a value already of the type, is returned as it is; with no matching
        // op_Implicit, the value is also left unchanged.
        if (value == null || type.IsInstanceOfType(value))
        {
            return value;
        }
        MethodInfo implicitOperator = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
        return implicitOperator != null ? implicitOperator.Invoke(null, new[] { value }) : value;
    }

    static string Format(object value)
    {
        // An engine object is also tested with its own equality operator, so one it reports as
        // null prints "null".
        if (value == null || (value is UnityEngine.Object o && o == null))
        {
            return "null";
        }
        // Collections print in brackets, their items formatted recursively, for example "[1, 2,
        // [a, b]]". Strings are excluded because they would otherwise enumerate as characters.
        if (value is IEnumerable items && !(value is string))
        {
            return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
        }
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
