/*
 * Defines the enumerations that HotChocolate exposes in the GraphQL schema. They cover event-type
 * filters for automation, component, group and Terminal lock subscriptions, automation actions and
 * target kinds, relative positioning points, server and manifest status values, and legacy panel
 * identifiers. Each type and member carries a GraphQLDescription that HotChocolate publishes as
 * schema documentation, which clients can see through introspection. Member names become schema
 * value names, so renaming one changes the public schema. No member sets an explicit number, so
 * each takes its position as its underlying value, starting at zero.
 */
using HotChocolate;

namespace Talrotro.Terminal.TCGraphQLService
{
    /// <summary>
    /// Types of automation events that can be subscribed to.
    /// </summary>
    [GraphQLDescription("Types of automation events that can be subscribed to.")]
    public enum AutomationEventType
    {
        /// <summary>
        /// ANY is declared first, so its underlying value is 0 and default(AutomationEventType)
        /// yields it: an uninitialised field of this type holds ANY rather than a specific event
        /// type.
        /// </summary>
        [GraphQLDescription("Match any automation event type.")]
        ANY,

        [GraphQLDescription("A target's value was changed.")]
        TARGET_CHANGED,

        /// <summary>
        /// Because the member is kept and marked with GraphQLDeprecated, it stays usable in
        /// queries, and introspection reports it with isDeprecated true and the given reason.
        /// </summary>
        [GraphQLDescription("A target was clicked.")]
        [GraphQLDeprecated("Not implemented; no events of this type are emitted.")]
        TARGET_CLICKED
    }

    /// <summary>
    /// Types of events that can occur on Launchpad components.
    /// </summary>
    [GraphQLDescription("Types of events that can occur on Launchpad components.")]
    public enum ComponentEventType
    {
        /// <summary>
        /// As with the other event-type enums, ANY is first and so is both value 0 and the default
        /// of ComponentEventType.
        /// </summary>
        [GraphQLDescription("Match any component event type.")]
        ANY,

        [GraphQLDescription("The component was activated (brought to front).")]
        COMPONENT_ACTIVATED,

        [GraphQLDescription("The component was deactivated.")]
        COMPONENT_DEACTIVATED,

        /// <summary>
        /// HOTSPOT1_CHANGED and HOTSPOT2_CHANGED are separate members, one for each hotspot, and
        /// have the underlying values 3 and 4.
        /// </summary>
        [GraphQLDescription("The first hotspot value changed.")]
        HOTSPOT1_CHANGED,

        [GraphQLDescription("The second hotspot value changed.")]
        HOTSPOT2_CHANGED,

        [GraphQLDescription("The application data changed.")]
        APPDATA_CHANGED,

        [GraphQLDescription("The component title changed.")]
        TITLE_CHANGED,

        [GraphQLDescription("The component tag changed.")]
        TAG_CHANGED
    }

    /// <summary>
    /// Types of events that can occur on Launchpad groups.
    /// </summary>
    [GraphQLDescription("Types of events that can occur on Launchpad groups.")]
    public enum GroupEventType
    {
        /// <summary>
        /// ANY is value 0 here too, so a GroupEventType left at its default holds ANY.
        /// </summary>
        [GraphQLDescription("Match any group event type.")]
        ANY,

        [GraphQLDescription("A group was created.")]
        CREATED,

        [GraphQLDescription("A group was deleted.")]
        DELETED,

        [GraphQLDescription("A group was renamed.")]
        RENAMED,

        [GraphQLDescription("A group's value was changed.")]
        VALUE_CHANGED
    }

    /// <summary>
    /// Actions that can be performed on automation targets.
    /// </summary>
    [GraphQLDescription("Actions that can be performed on automation targets.")]
    public enum AutomationAction
    {
        /// <summary>
        /// HotChocolate's default naming turns enum members into upper snake case, which these
        /// names already use, so schema value names match the C# names exactly.
        /// </summary>
        [GraphQLDescription("Click on a target.")]
        CLICK,

        [GraphQLDescription("Select a target.")]
        SELECT,

        [GraphQLDescription("Set the value of a target.")]
        SET_VALUE,

        [GraphQLDescription("Get the current value of a target.")]
        GET_VALUE,

        [GraphQLDescription("Set focus on a target.")]
        FOCUS,

        [GraphQLDescription("Check a checkbox target.")]
        CHECK,

        [GraphQLDescription("Uncheck a checkbox target.")]
        UNCHECK,

        [GraphQLDescription("Toggle a target's state.")]
        TOGGLE,

        [GraphQLDescription("Find a target.")]
        FIND,

        /// <summary>
        /// GO_KEY and NUMBER_GO are separate members: the first describes pressing GO alone, the
        /// second a number followed by GO.
        /// </summary>
        [GraphQLDescription("Press the GO key.")]
        GO_KEY,

        [GraphQLDescription("Press a number followed by GO.")]
        NUMBER_GO
    }

    /// <summary>
    /// Reference points for relative positioning of components.
    /// </summary>
    [GraphQLDescription("Reference points for relative positioning of components.")]
    public enum RelativePoint
    {
        /// <summary>
        /// Members are listed alphabetically, not in grid order, so the underlying values do not
        /// follow the layout: BOTTOM_LEFT is 0, CENTER is 3 and TOP_RIGHT is 8.
        /// </summary>
        [GraphQLDescription("Bottom-left corner.")]
        BOTTOM_LEFT,

        [GraphQLDescription("Bottom-center edge.")]
        BOTTOM_CENTER,

        [GraphQLDescription("Bottom-right corner.")]
        BOTTOM_RIGHT,

        [GraphQLDescription("Center of the component.")]
        CENTER,

        [GraphQLDescription("Center-left edge.")]
        CENTER_LEFT,

        [GraphQLDescription("Center-right edge.")]
        CENTER_RIGHT,

        [GraphQLDescription("Top-left corner.")]
        TOP_LEFT,

        [GraphQLDescription("Top-center edge.")]
        TOP_CENTER,

        [GraphQLDescription("Top-right corner.")]
        TOP_RIGHT
    }

    /// <summary>
    /// Types of UI targets that can be automated.
    /// </summary>
    [GraphQLDescription("Types of UI targets that can be automated.")]
    public enum TargetType
    {
        /// <summary>
        /// The enum has twelve members, LABEL being 0 and therefore the default of TargetType and
        /// MENU being 11.
        /// </summary>
        [GraphQLDescription("A text label.")]
        LABEL,

        [GraphQLDescription("A clickable button.")]
        BUTTON,

        [GraphQLDescription("A checkbox control.")]
        CHECKBOX,

        [GraphQLDescription("A radio button control.")]
        RADIO_BUTTON,

        [GraphQLDescription("A text entry field.")]
        TEXT_ENTRY,

        [GraphQLDescription("A numeric entry field.")]
        NUMBER_ENTRY,

        [GraphQLDescription("A date entry field.")]
        DATE_ENTRY,

        [GraphQLDescription("A time entry field.")]
        TIME_ENTRY,

        [GraphQLDescription("An autocomplete entry field.")]
        AUTOCOMPLETE_ENTRY,

        [GraphQLDescription("A dropdown choice entry field.")]
        CHOICE_ENTRY,

        [GraphQLDescription("A tab book control.")]
        TAB_BOOK,

        [GraphQLDescription("A menu control.")]
        MENU
    }

    /// <summary>
    /// Types of Terminal lock/unlock events.
    /// </summary>
    [GraphQLDescription("Types of Terminal lock/unlock events.")]
    public enum TerminalEventType
    {
        /// <summary>
        /// Unlike the other event-type enums, this one has no ANY member, so its default value, 0,
        /// is LOCK.
        /// </summary>
        [GraphQLDescription("The Terminal was locked.")]
        LOCK,

        [GraphQLDescription("The Terminal was unlocked.")]
        UNLOCK
    }

    /// <summary>
    /// The operational status of the Terminal Connect server.
    /// </summary>
    [GraphQLDescription("The operational status of the Terminal Connect server.")]
    public enum TCStatus
    {
        /// <summary>
        /// AVAILABLE is value 0, so a TCStatus that was never assigned reads as available.
        /// </summary>
        [GraphQLDescription("The server is available and accepting requests.")]
        AVAILABLE,

        [GraphQLDescription("The server is not available.")]
        NOT_AVAILABLE,

        /// <summary>
        /// LOCKED is a separate status from NOT_AVAILABLE, so a client can tell a locked Terminal
        /// apart from an unavailable server.
        /// </summary>
        [GraphQLDescription("The Terminal is locked and the server cannot process requests.")]
        LOCKED
    }

    /// <summary>
    /// The automation enablement status of a Talrotro Terminal function.
    /// </summary>
    [GraphQLDescription("The automation enablement status of a Talrotro Terminal function.")]
    public enum ManifestStatus
    {
        /// <summary>
        /// ENABLED is value 0 and the default. PENDING_CHANGE sits beside PENDING_ENABLE and
        /// PENDING_DISABLE, which name the direction of the pending change.
        /// </summary>
        [GraphQLDescription("The function is enabled for automation.")]
        ENABLED,

        [GraphQLDescription("The function is disabled for automation.")]
        DISABLED,

        [GraphQLDescription("A change to the function's automation status is pending.")]
        PENDING_CHANGE,

        [GraphQLDescription("The function is pending enablement for automation.")]
        PENDING_ENABLE,

        [GraphQLDescription("The function is pending disablement for automation.")]
        PENDING_DISABLE
    }

    /// <summary>
    /// Talrotro Terminal legacy panel identifiers.
    /// </summary>
    [GraphQLDescription("Talrotro Terminal legacy panel identifiers.")]
    public enum Panel
    {
        /// <summary>
        /// Default numbering makes each member's underlying value equal its panel number, so
        /// (int)Panel.TWO is 2. Inserting or reordering members would break that match.
        /// </summary>
        [GraphQLDescription("Panel 0.")]
        ZERO,

        [GraphQLDescription("Panel 1.")]
        ONE,

        [GraphQLDescription("Panel 2.")]
        TWO,

        [GraphQLDescription("Panel 3.")]
        THREE
    }
}
