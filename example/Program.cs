// The start: does MediaPortal 2's part for the PictureOfTheDay plugin and no more. It registers the
// stand-in services, creates what the plugin's plugin.xml registers, activates the plugin and enters
// the gallery; then each line of standard input does what a click on one of the screens does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MediaPortal.Common;
using MediaPortal.Common.PathManager;
using MediaPortal.Common.PluginManager;
using MediaPortal.Common.Settings;
using MediaPortal.UI.Presentation.DataObjects;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.UI.Presentation.Workflow;

namespace Example
{
    internal static class Program
    {
        private const string Commands =
            "Commands: filter (open the source filter), pick N (click item N of the list on show), delete (Delete in the picture dialog)";

        /// <summary>
        /// The one workflow manager is both registered for the plugin and read here through States,
        /// so pushes by models reach Click and Show.
        /// </summary>
        private static readonly WorkflowManager Workflow = new WorkflowManager();
        /// <summary>
        /// Each Model element yields a single instance, so all states naming the same model share
        /// that object and its fields.
        /// </summary>
        private static readonly Dictionary<Guid, IWorkflowModel> StateModels = new Dictionary<Guid, IWorkflowModel>();
        private static readonly Dictionary<Guid, string> StateLabels = new Dictionary<Guid, string>();
        /// <summary>
        /// Ids of DialogState elements; Click pops such a state off the stack after calling its
        /// method.
        /// </summary>
        private static readonly HashSet<Guid> Dialogs = new HashSet<Guid>();

        private static void Main()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Services are set before any plugin type is created, since ServiceRegistration.Get
            // throws for a type that was not set.
            ServiceRegistration.Set<ISettingsManager>(new SettingsManager(Path.GetFullPath("Config")));
            ServiceRegistration.Set<IPathManager>(new PathManager(Path.GetFullPath("Data")));
            ServiceRegistration.Set<IWorkflowManager>(Workflow);

            var folder = Path.Combine("Plugins", "PictureOfTheDay");
            var plugin = XDocument.Load(Path.Combine(folder, "plugin.xml")).Root;
            var assembly = Assembly.LoadFrom(Path.Combine(folder, Attribute(plugin.Descendants("Assembly").First(), "FileName")));
            var models = plugin.Descendants("Model").ToDictionary(model => new Guid(Attribute(model, "Id")),
                model => (IWorkflowModel) Create(assembly, Attribute(model, "ClassName")));
            // Both kinds of state map to their model; a WorkflowModel id with no Model element
            // makes models[...] throw KeyNotFoundException.
            foreach (var state in plugin.Descendants().Where(e => e.Name == "WorkflowState" || e.Name == "DialogState"))
            {
                var id = new Guid(Attribute(state, "Id"));
                StateModels[id] = models[new Guid(Attribute(state, "WorkflowModel"))];
                StateLabels[id] = Attribute(state, "DisplayLabel");
                if (state.Name == "DialogState")
                    Dialogs.Add(id);
            }

            // Create always builds a new object, so the tracker is a separate instance even when
            // its class is also a model's class.
            var tracker = (IPluginStateTracker) Create(assembly, Attribute(plugin.Descendants("PluginStateTracker").First(), "ClassName"));
            tracker.Activated(new PluginRuntime());
            Enter(new Guid(Attribute(plugin.Descendants("WorkflowState").First(), "Id")));
            Show();

            string line;
            // ReadLine returns null at the end of input, which ends the program.
            while ((line = Console.ReadLine()) != null)
            {
                if (Do(line.Trim()))
                    Show();
                else
                    Console.WriteLine(Commands);
            }
        }

        /// <summary>
        /// Returns false when the line is no command or its click finds no method, so the caller
        /// prints Commands; pick N counts from one, so pick 2 clicks ListOnShow()[1], and an N
        /// outside that range is rejected before indexing.
        /// </summary>
        private static bool Do(string command)
        {
            var words = command.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            int number;
            // The whole trimmed line must equal filter; First throws if no model class is named
            // DlgSelectPictureSite.
            if (command == "filter")
                Enter(StateModels.First(state => state.Value.GetType().Name == "DlgSelectPictureSite").Key);
            else if (words.Length == 2 && words[0] == "pick" && int.TryParse(words[1], out number) &&
                     number >= 1 && number <= ListOnShow().Count)
                return Click("Selected", ListOnShow()[number - 1]);
            else
                return command == "delete" && Click("Delete");
            return true;
        }

        private static string Attribute(XElement element, string name)
        {
            return (string) element.Attribute(name);
        }

        private static object Create(Assembly assembly, string className)
        {
            return Activator.CreateInstance(assembly.GetType(className, true));
        }

        private static void Enter(Guid state)
        {
            // Pushing first lets the model's EnterModelContext run with its own state already on
            // top; both contexts are passed as null.
            Workflow.NavigatePushAsync(state);
            StateModels[state].EnterModelContext(null, null);
        }

        /// <summary>
        /// Calls the method on the model of the state on show, as a click on its screen does: a dialog
        /// closes after it, and each state the model pushed is entered.
        /// </summary>
        private static bool Click(string method, params object[] arguments)
        {
            var top = Workflow.States.Last();
            var action = StateModels[top].GetType().GetMethod(method);
            if (action == null)
                return false;
            // The stack size before the call marks where the states pushed by the method begin.
            var count = Workflow.States.Count;
            action.Invoke(StateModels[top], arguments);
            var pushed = Workflow.States.Skip(count).ToList();
            // Removing index count - 1 drops the dialog itself and keeps what it pushed: [gallery,
            // dialog] plus a pushed X becomes [gallery, X].
            if (Dialogs.Contains(top))
                Workflow.States.RemoveAt(count - 1);
            // Pushed states are entered only after the dialog is gone, in the order they were
            // pushed.
            foreach (var state in pushed)
                StateModels[state].EnterModelContext(null, null);
            return true;
        }

        /// <summary>
        /// The list of the topmost state whose model has one; a dialog without a list leaves the
        /// gallery's on show.
        /// </summary>
        private static ItemsList ListOnShow()
        {
            // Walks the states from the top down and takes each model's first public ItemsList
            // field, static ones included, skipping null values; First throws if no state on the
            // stack has one.
            return Workflow.States.AsEnumerable().Reverse().Select(state => StateModels[state])
                .Select(model => model.GetType().GetFields().Where(field => field.FieldType == typeof (ItemsList))
                    .Select(field => (ItemsList) field.GetValue(model)).FirstOrDefault())
                .First(list => list != null);
        }

        private static void Show()
        {
            // The heading lists the label of each state from bottom to top, as in == A > B ==.
            Console.WriteLine("== " + string.Join(" > ", Workflow.States.Select(state => StateLabels[state])) + " ==");
            var list = ListOnShow();
            for (var i = 0; i < list.Count; i++)
                Console.WriteLine((i + 1) + ". " + string.Join(" | ", list[i].Labels.Select(label => label.Key + ": " + label.Value)));
        }
    }
}
