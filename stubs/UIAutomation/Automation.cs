// Stands in for Windows UI Automation (System.Windows.Automation, UIAutomationClient/UIAutomationTypes):
// only the members the program calls. There are no desktop windows to report on this machine, so the
// desktop root has no children and no window-opened event is ever raised; registering and removing
// a handler succeed.

namespace System.Windows.Automation
{
    [Flags]
    public enum TreeScope
    {
        Element = 1,
        Children = 2,
        Descendants = 4,
        Subtree = Element | Children | Descendants
    }

    public class AutomationIdentifier
    {
        internal AutomationIdentifier(string programmaticName) => ProgrammaticName = programmaticName;

        public string ProgrammaticName { get; }
    }

    public class AutomationEvent : AutomationIdentifier
    {
        internal AutomationEvent(string programmaticName) : base(programmaticName) { }
    }

    public class AutomationProperty : AutomationIdentifier
    {
        internal AutomationProperty(string programmaticName) : base(programmaticName) { }
    }

    public class AutomationPattern : AutomationIdentifier
    {
        internal AutomationPattern(string programmaticName) : base(programmaticName) { }
    }

    public class ControlType : AutomationIdentifier
    {
        private ControlType(string programmaticName) : base(programmaticName) { }

        public static readonly ControlType Button = new("ControlType.Button");
        public static readonly ControlType Pane = new("ControlType.Pane");
    }

    public class AutomationEventArgs : EventArgs
    {
        public AutomationEventArgs(AutomationEvent eventId) => EventId = eventId;

        public AutomationEvent EventId { get; }
    }

    public delegate void AutomationEventHandler(object sender, AutomationEventArgs e);

    public class ElementNotAvailableException : InvalidOperationException
    {
        public ElementNotAvailableException() : base("The element is not available.") { }
    }

    public abstract class Condition
    {
        public static readonly Condition TrueCondition = new BoolCondition(true);

        internal abstract bool Matches(AutomationElement element);

        private sealed class BoolCondition(bool value) : Condition
        {
            internal override bool Matches(AutomationElement element) => value;
        }
    }

    public class PropertyCondition : Condition
    {
        public PropertyCondition(AutomationProperty property, object value)
        {
            Property = property;
            Value = value;
        }

        public AutomationProperty Property { get; }
        public object Value { get; }

        internal override bool Matches(AutomationElement element) => Equals(element.GetPropertyValue(Property), Value);
    }

    public class WindowPattern
    {
        public static readonly AutomationEvent WindowOpenedEvent = new("WindowPatternIdentifiers.WindowOpenedEvent");
    }

    /// <summary>No element here supports a pattern, so TryGetCurrentPattern never hands one out.</summary>
    public class InvokePattern
    {
        public static readonly AutomationPattern Pattern = new("InvokePatternIdentifiers.Pattern");

        private InvokePattern() { }

        /// <summary>
        /// Always throws in this stub, while the real Invoke activates the control.
        /// </summary>
        public void Invoke() => throw new ElementNotAvailableException();
    }

    public class SelectionItemPattern
    {
        public static readonly AutomationPattern Pattern = new("SelectionItemPatternIdentifiers.Pattern");

        private SelectionItemPattern() { }

        /// <summary>
        /// Always throws in this stub, while the real Select selects the item.
        /// </summary>
        public void Select() => throw new ElementNotAvailableException();
    }

    public sealed class AutomationElementCollection : IEnumerable<AutomationElement>
    {
        private readonly List<AutomationElement> _elements;

        internal AutomationElementCollection(List<AutomationElement> elements) => _elements = elements;

        public int Count => _elements.Count;
        public IEnumerator<AutomationElement> GetEnumerator() => _elements.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class AutomationElement
    {
        public static readonly AutomationProperty ControlTypeProperty = new("AutomationElementIdentifiers.ControlTypeProperty");

        /// <summary>The desktop: it has no windows under it here.</summary>
        public static AutomationElement RootElement { get; } = new(new AutomationElementInformation(string.Empty, 0, 0, ControlType.Pane));

        private AutomationElement(AutomationElementInformation current) => Current = current;

        public AutomationElementInformation Current { get; }

        public struct AutomationElementInformation(string name, int processId, int nativeWindowHandle, ControlType controlType)
        {
            public string Name { get; } = name;
            public int ProcessId { get; } = processId;
            public int NativeWindowHandle { get; } = nativeWindowHandle;
            public ControlType ControlType { get; } = controlType;
        }

        /// <summary>
        /// Any property other than ControlTypeProperty gives null in this stub, while the real
        /// element reports the value of each property it supports.
        /// </summary>
        internal object? GetPropertyValue(AutomationProperty property) =>
            property == ControlTypeProperty ? Current.ControlType : null;

        public AutomationElement? FindFirst(TreeScope scope, Condition condition) => Find(scope, condition).FirstOrDefault();

        public AutomationElementCollection FindAll(TreeScope scope, Condition condition) => new(Find(scope, condition).ToList());

        /// <summary>
        /// Always gives false and null in this stub, while the real method hands back the pattern
        /// object when the element supports that pattern.
        /// </summary>
        public bool TryGetCurrentPattern(AutomationPattern pattern, out object? patternObject)
        {
            patternObject = null;
            return false;
        }

        /// <summary>No element has children here, so only the element itself can match.</summary>
        private IEnumerable<AutomationElement> Find(TreeScope scope, Condition condition)
        {
            if ((scope & TreeScope.Element) != 0 && condition.Matches(this))
                yield return this;
        }
    }

    public static class Automation
    {
        private static readonly List<(AutomationEvent Event, AutomationElement Element, AutomationEventHandler Handler)> Handlers = new();

        /// <summary>
        /// The scope argument is ignored and the handler is only recorded, while the real call
        /// listens for the event within that scope.
        /// </summary>
        public static void AddAutomationEventHandler(AutomationEvent eventId, AutomationElement element, TreeScope scope, AutomationEventHandler eventHandler)
        {
            lock (Handlers) Handlers.Add((eventId, element, eventHandler));
        }

        public static void RemoveAutomationEventHandler(AutomationEvent eventId, AutomationElement element, AutomationEventHandler eventHandler)
        {
            lock (Handlers) Handlers.RemoveAll(h => h.Event == eventId && h.Element == element && h.Handler == eventHandler);
        }
    }
}
