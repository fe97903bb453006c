/*
 * Data types for a HotChocolate GraphQL schema covering server info, Terminal function automation,
 * pub/sub messages, Launchpad components and Terminal lock events. The types hold data only and
 * have no methods. Several of them nest into trees: AutomationCatalog lists AutomationFunction
 * entries, AutomationManifest holds FunctionAction and AutomationTarget lists, SessionResult wraps
 * a manifest, AutomationRequest carries AutomationInput items and AutomationOutputs carries
 * AutomationOutput items. OpenInLaunchpadInput nests ComponentHotspot and ComponentLayout, which
 * in turn nests Size, ScreenPosition and RelativePosition. JsonPropertyName attributes fix the
 * camelCase names System.Text.Json uses, and GraphQL attributes adjust schema names, nullability
 * and scalar types.
 */
using HotChocolate;
using HotChocolate.Types;
using HotChocolate.Types.Relay;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Talrotro.Terminal.TCGraphQLService
{
    /// <summary>
    /// Every member is nullable: the two doubles, the string and the TCStatus enum. Any of them can
    /// stay unset and is then null, not a default of zero.
    /// </summary>
    [GraphQLDescription("Terminal Connect server information.")]
    public class TCInfo
    {
        [GraphQLDescription("The API version supported by the server.")]
        public double? ApiVersion { get; set; }

        [GraphQLDescription("The server version string.")]
        public string ServerVersion { get; set; }

        [GraphQLDescription("The server uptime in seconds.")]
        public double? ServerUptime { get; set; }

        [GraphQLDescription("The current status of the Terminal Connect server (AVAILABLE, LOCKED, or NOT_AVAILABLE).")]
        public TCStatus? Status { get; set; }
    }

    /// <summary>
    /// Mnemonic and TabName are C# `required` members, so an object initializer that leaves either
    /// out does not compile. Tail and the two security strings are optional. RunFunctionInTabInput
    /// has the same member set.
    /// </summary>
    [GraphQLDescription("Input for opening a Talrotro Terminal function in a tab for automation.")]
    public class OpenFunctionInTabInput
    {
        [GraphQLDescription("Talrotro Terminal function mnemonic.")]
        public required string Mnemonic { get; set; }

        [GraphQLDescription("The name of the tab to open the function in.")]
        public required string TabName { get; set; }

        [GraphQLDescription("Tails related to the function.")]
        public string Tail { get; set; }

        [GraphQLDescription("The first security to use with the function.")]
        public string Security1 { get; set; }

        [GraphQLDescription("The second security to use with the function.")]
        public string Security2 { get; set; }
    }

    /// <summary>
    /// Has the same mnemonic, tail and security members as the tab inputs, but targets a Panel
    /// instead of a tab name. Panel is neither `required` nor nullable, so when it is not set it
    /// keeps its type's default value.
    /// </summary>
    [GraphQLDescription("Input for running a Talrotro Terminal function in a legacy panel.")]
    public class RunFunctionInPanelInput
    {
        [GraphQLDescription("Talrotro Terminal function mnemonic.")]
        public required string Mnemonic { get; set; }

        [GraphQLDescription("The panel to run the function in.")]
        public Panel Panel { get; set; }

        [GraphQLDescription("Tails related to the function.")]
        public string Tail { get; set; }

        [GraphQLDescription("The first security to use with the function.")]
        public string Security1 { get; set; }

        [GraphQLDescription("The second security to use with the function.")]
        public string Security2 { get; set; }
    }

    /// <summary>
    /// Matches OpenFunctionInTabInput member for member. The two remain separate schema input types
    /// under their own names.
    /// </summary>
    [GraphQLDescription("Input for running a Talrotro Terminal function in a tab.")]
    public class RunFunctionInTabInput
    {
        [GraphQLDescription("Talrotro Terminal function mnemonic.")]
        public required string Mnemonic { get; set; }

        [GraphQLDescription("The name of the tab to run the function in.")]
        public required string TabName { get; set; }

        [GraphQLDescription("Tails related to the function.")]
        public string Tail { get; set; }

        [GraphQLDescription("The first security to use with the function.")]
        public string Security1 { get; set; }

        [GraphQLDescription("The second security to use with the function.")]
        public string Security2 { get; set; }
    }

    /// <summary>
    /// One entry of AutomationCatalog.Functions. Only Mnemonic is required, so Description, Status
    /// and Version may all be null.
    /// </summary>
    [GraphQLDescription("A Talrotro Terminal function available for automation.")]
    public class AutomationFunction
    {
        [GraphQLDescription("The Talrotro Terminal function mnemonic (e.g. 'DES', 'GP').")]
        public required string Mnemonic { get; set; }

        [GraphQLDescription("A description of the function.")]
        public string Description { get; set; }

        /// <summary>
        /// The explicit GraphQLType pins the schema type to the nullable ManifestStatus, so the
        /// field can be absent, matching the `?` on the property.
        /// </summary>
        [GraphQLDescription("The current automation status of the function.")]
        [GraphQLType(typeof(ManifestStatus?))]
        public ManifestStatus? Status { get; set; }

        [GraphQLDescription("The version of the automation manifest.")]
        public string Version { get; set; }
    }

    [GraphQLDescription("A catalog of Talrotro Terminal functions available for automation.")]
    public class AutomationCatalog
    {
        [GraphQLDescription("The list of available automation functions.")]
        public required IList<AutomationFunction> Functions { get; set; }
    }

    /// <summary>
    /// An element of AutomationManifest.Targets. Name is required, while Type, Actions and Values
    /// may be null. Values holds plain strings, for example the options of a choice entry.
    /// </summary>
    [GraphQLDescription("A UI target within an automation manifest that can be interacted with.")]
    public class AutomationTarget
    {
        [GraphQLDescription("The name of the target.")]
        public required string Name { get; set; }

        [GraphQLDescription("The UI type of the target.")]
        public TargetType? Type { get; set; }

        [GraphQLDescription("A description of the target.")]
        public string Description { get; set; }

        [GraphQLDescription("The actions that can be performed on this target.")]
        public IList<AutomationAction> Actions { get; set; }

        [GraphQLDescription("The possible values for this target (e.g. for choice entries).")]
        public IList<string> Values { get; set; }
    }

    /// <summary>
    /// Pairs one AutomationAction with the string values allowed for it. It is used in
    /// AutomationManifest.Actions for actions that belong to the function as a whole instead of to
    /// a named target.
    /// </summary>
    [GraphQLDescription("An action available at the function level.")]
    public class FunctionAction
    {
        /// <summary>
        /// Sets the field's schema type explicitly from AutomationAction instead of leaving it to
        /// HotChocolate's inference from the property.
        /// </summary>
        [GraphQLDescription("The automation action.")]
        [GraphQLType(typeof(AutomationAction))]
        public AutomationAction Action { get; set; }

        [GraphQLDescription("The possible values for this action.")]
        public IList<string> Values { get; set; }
    }

    /// <summary>
    /// Only Mnemonic is required. Actions and Targets may be null, so code reading a manifest has
    /// to allow for missing lists as well as empty ones.
    /// </summary>
    [GraphQLDescription("The automation manifest for a Talrotro Terminal function, describing available targets and actions.")]
    public class AutomationManifest
    {
        [GraphQLDescription("The Talrotro Terminal function mnemonic.")]
        public required string Mnemonic { get; set; }

        [GraphQLDescription("A description of the function.")]
        public string Description { get; set; }

        [GraphQLDescription("The version of the manifest.")]
        public string Version { get; set; }

        [GraphQLDescription("The current automation status of the function.")]
        [GraphQLType(typeof(ManifestStatus?))]
        public ManifestStatus? Status { get; set; }

        [GraphQLDescription("Function-level actions available.")]
        public IList<FunctionAction> Actions { get; set; }

        [GraphQLDescription("The UI targets available for automation within this function.")]
        public IList<AutomationTarget> Targets { get; set; }
    }

    /// <summary>
    /// Attached to an AutomationInput under the JSON name "options".
    /// </summary>
    [GraphQLDescription("Options for controlling automation input behavior.")]
    public class InputOptions
    {
        [GraphQLDescription("Delay in milliseconds before executing the action.")]
        [JsonPropertyName("delay")]
        public int? Delay { get; set; }
    }

    /// <summary>
    /// One step of an AutomationRequest. No member is `required`, so any of them may be missing
    /// from the JSON.
    /// </summary>
    [GraphQLDescription("An individual automation input that describes an action to perform on a target.")]
    public class AutomationInput
    {
        [GraphQLDescription("The name of the target to act on.")]
        [JsonPropertyName("target")]
        public string Target { get; set; }

        [GraphQLDescription("The value to use with the action (e.g. for SET_VALUE).")]
        [JsonPropertyName("value")]
        public string Value { get; set; }

        [GraphQLDescription("The action to perform.")]
        [JsonPropertyName("action")]
        public AutomationAction Action { get; set; }

        [GraphQLDescription("A selector to identify the target.")]
        [JsonPropertyName("selector")]
        public string Selector { get; set; }

        [GraphQLDescription("Options for controlling input behavior.")]
        [JsonPropertyName("options")]
        public InputOptions Options { get; set; }
    }

    /// <summary>
    /// Inputs is `required` and under the JSON name "inputs". Its order is the order the items
    /// appear in the list.
    /// </summary>
    [GraphQLDescription("A request containing a list of automation inputs to execute.")]
    public class AutomationRequest
    {
        [GraphQLDescription("The list of automation inputs to execute in sequence.")]
        [JsonPropertyName("inputs")]
        public required IList<AutomationInput> Inputs { get; set; }
    }

    /// <summary>
    /// One entry of AutomationOutputs. Result is `required`, while Target may be null.
    /// </summary>
    [GraphQLDescription("The result of a single automation action.")]
    public class AutomationOutput
    {
        [GraphQLDescription("The name of the target the action was performed on.")]
        public string Target { get; set; }

        [GraphQLDescription("The action that was performed.")]
        public AutomationAction Action { get; set; }

        [GraphQLDescription("The result of the action.")]
        public required Result Result { get; set; }
    }

    [GraphQLDescription("A collection of automation output results.")]
    public class AutomationOutputs
    {
        /// <summary>
        /// GraphQLNonNullType marks the list itself as non-null in the schema, so a response always
        /// carries an outputs list, possibly empty.
        /// </summary>
        [GraphQLDescription("The list of individual automation results.")]
        [GraphQLNonNullType]
        public required IList<AutomationOutput> Outputs { get; set; }
    }

    /// <summary>
    /// SessionId is required, while Manifest may be null when no manifest comes with the session.
    /// </summary>
    [GraphQLDescription("The result of opening an automation session, containing the session ID and optional manifest.")]
    public class SessionResult
    {
        [GraphQLDescription("The session ID used to identify this automation session for subsequent operations.")]
        public required string SessionId { get; set; }

        [GraphQLDescription("The automation manifest for the opened function, if available.")]
        public AutomationManifest Manifest { get; set; }
    }

    /// <summary>
    /// Nested under AutomationEventFilter as "target". The JSON names "name" and "type" are
    /// singular, yet each holds several values: a string array and a list of TargetType.
    /// </summary>
    [GraphQLDescription("Filter criteria for automation targets.")]
    public class TargetFilter
    {
        [GraphQLDescription("Filter by target names.")]
        [JsonPropertyName("name")]
        public string[] Name { get; set; }

        [GraphQLDescription("Filter by target types.")]
        [JsonPropertyName("type")]
        public IList<TargetType> Type { get; set; }
    }

    /// <summary>
    /// Event is a non-nullable enum, while Target and Data are strings that may be null.
    /// </summary>
    [GraphQLDescription("An automation event received from a subscribed automation session.")]
    public class AutomationEvent
    {
        [GraphQLDescription("The type of event that occurred.")]
        public AutomationEventType Event { get; set; }

        [GraphQLDescription("The name of the target associated with this event.")]
        public string Target { get; set; }

        [GraphQLDescription("Event-specific data (e.g. the new value of a changed target).")]
        public string Data { get; set; }
    }

    /// <summary>
    /// Event is an array of event types under the JSON key "event". Target nests a TargetFilter, so
    /// a filter can combine event types with target names and types.
    /// </summary>
    [GraphQLDescription("Filter criteria for subscribing to automation events.")]
    public class AutomationEventFilter
    {
        [GraphQLDescription("Filter by event types.")]
        [JsonPropertyName("event")]
        public AutomationEventType[] Event { get; set; }

        [GraphQLDescription("Filter by target criteria.")]
        [JsonPropertyName("target")]
        public TargetFilter Target { get; set; }
    }

    /// <summary>
    /// Topic and Content are `required`, while Sender is optional and may be null.
    /// </summary>
    [GraphQLDescription("A pub/sub message received from a topic subscription.")]
    public class Message
    {
        [GraphQLDescription("The topic the message was published to.")]
        public required string Topic { get; set; }

        [GraphQLDescription("The sender of the message.")]
        public string Sender { get; set; }

        [GraphQLDescription("The content of the message.")]
        public required string Content { get; set; }
    }

    /// <summary>
    /// Sender is an array of sender strings under the JSON key "sender". ContentPattern is a single
    /// string under "contentPattern".
    /// </summary>
    [GraphQLDescription("Filter criteria for subscribing to pub/sub messages.")]
    public class MessageFilter
    {
        [GraphQLDescription("Filter by message senders.")]
        [JsonPropertyName("sender")]
        public string[] Sender { get; set; }

        [GraphQLDescription("A pattern to match against message content.")]
        [JsonPropertyName("contentPattern")]
        public string ContentPattern { get; set; }
    }

    /// <summary>
    /// The identity of a Launchpad window. It is returned in Components and LaunchpadComponentList,
    /// and its CompId is what RelativePosition.RelativeTo and the component event filters refer to.
    /// </summary>
    [GraphQLDescription("A Launchpad component (web application window).")]
    public class Component
    {
        /// <summary>
        /// GraphQLNonNullType together with [ID] exposes CompId as a non-null GraphQL ID scalar
        /// instead of a String, while the CLR property stays a string.
        /// </summary>
        [GraphQLDescription("The unique identifier of the component.")]
        [GraphQLNonNullType]
        [ID]
        public required string CompId { get; set; }
        
        [GraphQLDescription("The name of the component.")]
        public string Name { get; set; }
        
        [GraphQLDescription("A custom tag associated with the component.")]
        public string Tag { get; set; }

        [GraphQLDescription("The title displayed on the component window.")]
        public string Title { get; set; }
    }

    /// <summary>
    /// Holds one required Items list of Component.
    /// </summary>
    [GraphQLDescription("A collection of Launchpad components.")]
    public class Components
    {
        [GraphQLDescription("The list of components.")]
        public required IList<Component> Items { get; set; }
    }

    /// <summary>
    /// Has the same single required Items list as Components, but is a separate schema type under
    /// its own name.
    /// </summary>
    [GraphQLDescription("A collection of Launchpad components.")]
    public class LaunchpadComponentList
    {
        [GraphQLDescription("The list of components.")]
        public required IList<Component> Items { get; set; }
    }

    /// <summary>
    /// An alternative to ScreenPosition inside ComponentLayout. RelativeTo is a required component
    /// ID, and the two RelativePoint values are nullable.
    /// </summary>
    [GraphQLDescription("Position a component relative to another component.")]
    public class RelativePosition
    {
        [GraphQLDescription("The component ID to position relative to.")]
        [GraphQLName("relativeTo")]
        [JsonPropertyName("relativeTo")]
        [ID]
        public required string RelativeTo { get; set; }

        [GraphQLDescription("The reference point on this component.")]
        [JsonPropertyName("selfPoint")]
        public RelativePoint? SelfPoint { get; set; }

        [GraphQLDescription("The reference point on the other component.")]
        [JsonPropertyName("otherPoint")]
        public RelativePoint? OtherPoint { get; set; }
    }

    /// <summary>
    /// Xpos and Ypos are non-nullable ints, so JSON such as {"xPos":100} deserializes to Xpos = 100
    /// and Ypos = 0.
    /// </summary>
    [GraphQLDescription("An absolute screen position in pixels.")]
    public class ScreenPosition
    {
        [GraphQLDescription("The x-coordinate in pixels.")]
        [GraphQLName("xPos")]
        [JsonPropertyName("xPos")]
        public int Xpos { get; set; }

        [GraphQLDescription("The y-coordinate in pixels.")]
        [GraphQLName("yPos")]
        [JsonPropertyName("yPos")]
        public int Ypos { get; set; }
    }

    /// <summary>
    /// Reused by ComponentLayout for Size, MinSize and MaxSize. Both ints are non-nullable, so
    /// {"width":800} gives Width = 800 and Height = 0.
    /// </summary>
    [GraphQLDescription("Dimensions in pixels.")]
    public class Size
    {
        [GraphQLDescription("The width in pixels.")]
        [JsonPropertyName("width")]
        public int Width { get; set; }

        [GraphQLDescription("The height in pixels.")]
        [JsonPropertyName("height")]
        public int Height { get; set; }
    }

    /// <summary>
    /// OpenInLaunchpadInput and UpdateComponentInput each offer exactly two slots for these,
    /// Hotspot1 and Hotspot2. Both Value and Group may be null.
    /// </summary>
    [GraphQLDescription("A hotspot configuration for a Launchpad component, used to link components to Launchpad groups.")]
    public class ComponentHotspot
    {
        [GraphQLDescription("The value for the hotspot.")]
        [JsonPropertyName("value")]
        public string Value { get; set; }

        [GraphQLDescription("The Launchpad group name to link to.")]
        [JsonPropertyName("group")]
        public string Group { get; set; }
    }

    /// <summary>
    /// Every member is optional. Resizable is a bool?, so an unset value (null) stays distinct from
    /// an explicit false.
    /// </summary>
    [GraphQLDescription("Layout configuration for a Launchpad component window.")]
    public class ComponentLayout
    {
        [GraphQLDescription("The initial size of the component window.")]
        [JsonPropertyName("size")]
        public Size Size { get; set; }

        [GraphQLDescription("The minimum size of the component window.")]
        [JsonPropertyName("minSize")]
        public Size MinSize { get; set; }

        [GraphQLDescription("The maximum size of the component window.")]
        [JsonPropertyName("maxSize")]
        public Size MaxSize { get; set; }

        [GraphQLDescription("Whether the component window is resizable.")]
        [JsonPropertyName("resizable")]
        public bool? Resizable { get; set; }

        [GraphQLDescription("The absolute screen position of the component.")]
        [JsonPropertyName("position")]
        public ScreenPosition Position { get; set; }

        [GraphQLDescription("Position the component relative to another component.")]
        [JsonPropertyName("relativePosition")]
        public RelativePosition RelativePosition { get; set; }
    }

    /// <summary>
    /// Url is the only required member. The three bool? flags (forcePresent, createIfNotExists,
    /// persistable) each have three states, so JSON that omits one leaves it null rather than
    /// false.
    /// </summary>
    [GraphQLDescription("Input for opening a web application in a Launchpad window.")]
    public class OpenInLaunchpadInput
    {
        [GraphQLDescription("The URL of the web application to open.")]
        [JsonPropertyName("url")]
        public required string Url { get; set; }

        [GraphQLDescription("The name of the component.")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [GraphQLDescription("A custom tag for the component.")]
        [JsonPropertyName("tag")]
        public string Tag { get; set; }

        [GraphQLDescription("The title to display on the component window.")]
        [JsonPropertyName("title")]
        public string Title { get; set; }

        [GraphQLDescription("Custom application data to pass to the component.")]
        [JsonPropertyName("appData")]
        public string AppData { get; set; }

        [GraphQLDescription("The first hotspot configuration.")]
        [JsonPropertyName("hotspot1")]
        public ComponentHotspot Hotspot1 { get; set; }

        [GraphQLDescription("The second hotspot configuration.")]
        [JsonPropertyName("hotspot2")]
        public ComponentHotspot Hotspot2 { get; set; }

        [GraphQLDescription("Layout configuration for the component window.")]
        [JsonPropertyName("layout")]
        public ComponentLayout Layout { get; set; }

        [GraphQLDescription("Whether to force the component window to the foreground.")]
        [JsonPropertyName("forcePresent")]
        public bool? ForcePresent { get; set; }

        [GraphQLDescription("Whether to create the component if it doesn't already exist.")]
        [JsonPropertyName("createIfNotExists")]
        public bool? CreateIfNotExists { get; set; }

        [GraphQLDescription("Whether the component should persist across Terminal sessions.")]
        [JsonPropertyName("persistable")]
        public bool? Persistable { get; set; }
    }

    /// <summary>
    /// Has no url, name or layout members, and every member is nullable. JSON holding only "title"
    /// yields an instance whose other members are all null.
    /// </summary>
    [GraphQLDescription("Input for updating properties of an existing Launchpad component.")]
    public class UpdateComponentInput
    {
        [GraphQLDescription("Updated tag value.")]
        [JsonPropertyName("tag")]
        public string Tag { get; set; }

        [GraphQLDescription("Updated title for the component window.")]
        [JsonPropertyName("title")]
        public string Title { get; set; }

        [GraphQLDescription("Updated application data.")]
        [JsonPropertyName("appData")]
        public string AppData { get; set; }

        [GraphQLDescription("Updated first hotspot configuration.")]
        [JsonPropertyName("hotspot1")]
        public ComponentHotspot Hotspot1 { get; set; }

        [GraphQLDescription("Updated second hotspot configuration.")]
        [JsonPropertyName("hotspot2")]
        public ComponentHotspot Hotspot2 { get; set; }
    }

    /// <summary>
    /// CompId uses the same non-null ID typing as Component.CompId. Type is a non-nullable enum,
    /// and Data is a free-form string that may be null.
    /// </summary>
    [GraphQLDescription("An event that occurred on a Launchpad component.")]
    public class ComponentEvent
    {
        [GraphQLDescription("The ID of the component that triggered the event.")]
        [GraphQLNonNullType]
        [ID]
        public required string CompId { get; set; }

        [GraphQLDescription("The type of event that occurred.")]
        public ComponentEventType Type { get; set; }

        [GraphQLDescription("Event-specific data.")]
        public string Data { get; set; }
    }

    /// <summary>
    /// Uses the JSON and schema name "compId" for its ID list. ComponentEventFilterInput carries
    /// the same two criteria under "componentIds" and "eventTypes".
    /// </summary>
    [GraphQLDescription("Filter criteria for subscribing to component events.")]
    public class ComponentEventFilter
    {
        [GraphQLDescription("Filter by component IDs.")]
        [GraphQLType(typeof(ListType<NonNullType<IdType>>))]
        [GraphQLName("compId")]
        [JsonPropertyName("compId")]
        public List<string> CompId { get; set; }

        [GraphQLDescription("Filter by event types.")]
        [JsonPropertyName("event")]
        public ComponentEventType[] Event { get; set; }
    }

    [GraphQLDescription("Filter criteria for subscribing to component events.")]
    public class ComponentEventFilterInput
    {
        /// <summary>
        /// Has the same list typing as ComponentEventFilter.CompId. No GraphQLName is set, so the
        /// schema name comes from HotChocolate's default naming of ComponentIds.
        /// </summary>
        [GraphQLDescription("Filter by component IDs. Null or empty list matches all components.")]
        [GraphQLType(typeof(ListType<NonNullType<IdType>>))]
        [JsonPropertyName("componentIds")]
        public List<string> ComponentIds { get; set; }

        [GraphQLDescription("Filter by event types. Null or empty list matches all event types.")]
        [JsonPropertyName("eventTypes")]
        public ComponentEventType[] EventTypes { get; set; }
    }

    /// <summary>
    /// Carries only the event type.
    /// </summary>
    [GraphQLDescription("An event indicating a Terminal lock state change.")]
    public class TerminalEvent
    {
        [GraphQLDescription("The type of Terminal event that occurred.")]
        public TerminalEventType Type { get; set; }
    }

    /// <summary>
    /// The JSON key "type" is singular but holds an array of TerminalEventType values.
    /// </summary>
    [GraphQLDescription("Filter criteria for subscribing to Terminal lock/unlock events.")]
    public class TerminalEventFilter
    {
        [GraphQLDescription("Filter by Terminal event types.")]
        [JsonPropertyName("type")]
        public TerminalEventType[] Type { get; set; }
    }
}
