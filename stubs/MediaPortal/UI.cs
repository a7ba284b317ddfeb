// Stand-in for MediaPortal 2's MediaPortal.UI, not the host itself: only the members that
// PictureOfTheDay and its start use. No skin engine draws the lists here; a start reads them.
using System;
using System.Collections.Generic;

namespace MediaPortal.UI.Presentation.DataObjects
{
    public class ListItem
    {
        public IDictionary<string, object> AdditionalProperties { get; } = new Dictionary<string, object>();
        public IDictionary<string, string> Labels { get; } = new Dictionary<string, string>();
        public bool Selected { get; set; }

        public void SetLabel(string name, string value)
        {
            Labels[name] = value;
        }
    }

    public class ItemsList : List<ListItem>
    {
        /// <summary>
        /// Where the skin engine would redraw the list; there is none in this stand-in.
        /// </summary>
        public void FireChange()
        {
        }
    }
}

namespace MediaPortal.UI.Presentation.Workflow
{
    public class NavigationContext
    {
    }

    public class WorkflowAction
    {
    }

    public enum ScreenUpdateMode
    {
        AutoWorkflowManager
    }

    public interface IWorkflowManager
    {
        void NavigatePushAsync(Guid stateId);
    }

    /// <summary>
    /// Keeps the states pushed on it, newest last, so a start can enter and leave them.
    /// </summary>
    public class WorkflowManager : IWorkflowManager
    {
        public List<Guid> States { get; } = new List<Guid>();

        public void NavigatePushAsync(Guid stateId)
        {
            States.Add(stateId);
        }
    }
}

namespace MediaPortal.UI.Presentation.Models
{
    using MediaPortal.UI.Presentation.Workflow;

    public interface IWorkflowModel
    {
        Guid ModelId { get; }
        void EnterModelContext(NavigationContext oldContext, NavigationContext newContext);
    }
}
