// The engine's part: what the game shows the player, printed as lines and kept for the tests to read.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public static class Output
{
    private static bool _listening;

    public static List<string> Lines { get; } = new List<string>();
    public static bool Echo { get; set; }

    /// <summary>Starts collecting the game's log lines; clears what was collected before.</summary>
    public static void Start()
    {
        // Collected lines are cleared on every call, even when the handlers are already
        // subscribed.
        Lines.Clear();
        // The handlers are subscribed only once; without this guard each call would add another
        // pair, and every log line would print once per call.
        if (_listening)
            return;
        _listening = true;
        // Each Unity log message becomes a line headed by its LogType, for example "[Warning] ..."
        // or "[Error] ...".
        Application.logMessageReceived += (condition, stackTrace, type) => Print($"[{type}] {condition}");
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Print($"[Scene] {scene.name} loaded");
    }

    /// <summary>
    /// Prints the labels the game shows (the handbook's funds, the quest title), the reputation,
    /// the handbook's open page, the map, where the quest marker stands and the language at the start and when they change, and the info rows
    /// of what the player looks at when they change.
    /// </summary>
    public static void Watch(FactoryScene scene)
    {
        ServiceLocator locator = SceneServiceLocator.Instance;
        TMP_Text funds = UnityEngine.Object.FindObjectOfType<BookMainPage>(true)?.ShowFundsText;
        QuestTitleUI questTitle = UnityEngine.Object.FindObjectOfType<QuestTitleUI>(true);
        // Private serialized fields are read by name through EngineLoop.GetField. The objects are
        // found with inactive ones included, so UI that is hidden at the start is still watched.
        TMP_Text quest = questTitle != null ? (TMP_Text)EngineLoop.GetField(questTitle, "_nameText") : null;
        locator.TryGetServiceLocatorComponent(out ReputationManager reputation);
        MapManager mapManager = UnityEngine.Object.FindObjectOfType<MapManager>(true);
        GameObject map = mapManager != null ? (GameObject)EngineLoop.GetField(mapManager, "_seampleMap") : null;
        QuestManager questManager = UnityEngine.Object.FindObjectOfType<QuestManager>(true);
        Transform marker = questManager != null ? (Transform)EngineLoop.GetField(questManager, "_targetMarker") : null;
        BookUI book = UnityEngine.Object.FindObjectOfType<BookUI>(true);
        GameObject bookObject = book != null ? (GameObject)EngineLoop.GetField(book, "_book") : null;
        // Checked in this order: the book's open page is the first of these whose _pageObject is
        // active in the hierarchy. When none is active, the book reads "open".
        string[] pages = { "_mainPage", "_warehousePage", "_orderPage", "_shopPage", "_eventsPage", "_nugatPage", "_recipePage", "_statsPage", "_encyclopediaPage", "_progressTreePage" };
        // A reader returns null when its object was not found, and PrintWatched skips null or
        // empty values, so such an entry never prints.
        _watched = new List<(string, Func<string>)>
        {
            ("[Book]", () => bookObject == null ? null : !bookObject.activeInHierarchy ? "closed"
                : pages.Select(page => EngineLoop.GetField(book, page) as BaseBookPage)
                    .FirstOrDefault(page => page != null && ((GameObject)EngineLoop.GetField(page, "_pageObject"))?.activeInHierarchy == true)?.name ?? "open"),
            ("[Funds]", () => funds?.text), ("[Reputation]", () => reputation?.ReputationAmount.ToString()), ("[Quest]", () => quest?.text),
            ("[Map]", () => map == null ? null : map.activeSelf ? "shown" : "hidden"),
            ("[Marker]", () => marker == null ? null : marker.gameObject.activeSelf ? marker.position.ToString() : "hidden"),
            ("[Language]", () => I2.Loc.LocalizationManager.CurrentLanguage),
        };
        // Clearing the values shown before makes every entry of a new scene print once at the
        // start.
        _shownValues.Clear();
        PrintWatched();
        locator.TryGetServiceLocatorComponent(out _infoPanel);
        // Reset so the next PrintInfoRows prints whatever rows the panel shows, even if they match
        // the previous scene's.
        _shownRows = string.Empty;
        // The handlers are added to AfterUpdate only once. Later calls just replace _watched and
        // _infoPanel, which the handlers read from these static fields.
        if (_watching)
            return;
        _watching = true;
        EngineLoop.AfterUpdate += PrintInfoRows;
        EngineLoop.AfterUpdate += PrintWatched;
    }

    private static bool _watching;
    private static AdditionalInfoPanel _infoPanel;
    private static string _shownRows = string.Empty;
    private static List<(string Prefix, Func<string> Read)> _watched = new List<(string, Func<string>)>();
    private static readonly Dictionary<string, string> _shownValues = new Dictionary<string, string>();

    private static void PrintWatched()
    {
        foreach ((string prefix, Func<string> read) in _watched)
        {
            string value = read();
            // Prints on the first non-empty value or on a change. An empty value is not stored:
            // funds "100", then "", then "100" prints only once.
            if (!string.IsNullOrEmpty(value) && (!_shownValues.TryGetValue(prefix, out string shown) || shown != value))
                Print($"{prefix} {_shownValues[prefix] = value}");
        }
    }

    /// <summary>The rows the info panel shows now, one "Title: value" line each.</summary>
    public static List<string> InfoRows()
    {
        var rows = new List<string>();
        // Gives an empty list when there is no panel or its _panel object is inactive in the
        // hierarchy.
        if (_infoPanel == null || !((GameObject)EngineLoop.GetField(_infoPanel, "_panel")).activeInHierarchy)
            return rows;
        foreach (AdditionalInfoField field in ((Transform)EngineLoop.GetField(_infoPanel, "_content")).GetComponentsInChildren<AdditionalInfoField>())
        {
            string title = ((TMP_Text)EngineLoop.GetField(field, "_title")).text;
            string value = ((TMP_Text)EngineLoop.GetField(field, "_value")).text;
            // A row whose value is empty shows only its title.
            rows.Add(string.IsNullOrEmpty(value) ? title : $"{title}: {value}");
        }
        return rows;
    }

    private static void PrintInfoRows()
    {
        List<string> rows = InfoRows();
        string shown = string.Join("\n", rows);
        // The rows are compared as one joined text. If "Heat: 20" becomes "Heat: 21", every row is
        // printed again. When the panel closes, the empty text is stored and nothing is printed.
        if (shown == _shownRows)
            return;
        _shownRows = shown;
        foreach (string row in rows)
            Print($"[Info] {row}");
    }

    public static void Print(string line)
    {
        Lines.Add(line);
        // Program turns Echo on, so lines also reach the console. Otherwise they are only kept in
        // Lines.
        if (Echo)
            Console.WriteLine(line);
    }
}
