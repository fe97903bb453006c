/*
 * Builds the GraphQL mutation root for the Mutation type by registering each mutation field with
 * its name, arguments, schema types and description, plus a deprecation notice on the older
 * fields. Every field's resolver is an async lambda that passes the whole resolver context to a
 * static method on one of the resolver classes, where the arguments are read and the work is done;
 * this class only shapes the schema. HotChocolate validates the argument types declared here and
 * fills in their defaults before those methods run. Deprecated fields remain fully callable: the
 * notice only marks them in introspection and names the replacement field clients should move to.
 */
using System;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.TCGraphQLService.Resolvers;
using Serilog;
using HotChocolate.Execution;
using HotChocolate.Resolvers;
using HotChocolate.Types;
using Talrotro.Terminal.GraphQLServer.Common.Services;

namespace Talrotro.Terminal.TCGraphQLService
{
    /// <summary>
    /// Schema description for the Mutation root; HotChocolate calls Configure while it builds the
    /// schema, and every mutation field is registered there.
    /// </summary>
    public class MutationObjectType : ObjectType<Mutation>
    {
        protected override void Configure(IObjectTypeDescriptor<Mutation> descriptor)
        {
            // The panel and tab variants take one non-null input object, so a request that leaves
            // it out fails validation before the resolver is ever called.
            descriptor.Field("runFunctionInPanel")
                .Deprecated("Use runFunctionInTab instead.")
                .Description("Runs a function in a Talrotro Terminal legacy panel.")
                .Argument("input", a => a
                    .Type<NonNullType<RunFunctionInPanelInputType>>()
                    .Description("Input arguments to run function."))
                .Type<NonNullType<OperationResultType>>()
                .Resolve(async (context) => await TerminalResolvers.RunFunctionInPanel(context));

            // Older flat-argument form in which only mnemonic is required. An omitted panel
            // becomes 0, and omitted securities and properties become empty arrays, so the
            // resolver sees those defaults rather than missing values. tails has no default value.
            descriptor.Field("runFunction")
                .Deprecated("Use runFunctionInTab instead.")
                .Description("Runs a function on the Talrotro Terminal.")
                .Argument("mnemonic", a => a
                    .Type<NonNullType<StringType>>()
                    .Description("Talrotro Terminal function mnemonic."))
                .Argument("panel", a => a
                    .Type<IntType>().DefaultValue(0)
                    .Description("Panel number (legacy terminal panels 1-4)."))
                .Argument("tails", a => a
                    .Type<StringType>()
                    .Description("Tails related to the function (optional)."))
                .Argument("securities", a => a
                    .Type<ListType<StringType>>().DefaultValue(Array.Empty<string>())
                    .Description("Securities array that will be used by the function (optional)."))
                .Argument("properties", a => a
                    .Type<ListType<FunctionPropertyInputType>>().DefaultValue(Array.Empty<FunctionProperty>())
                    .Description("Properties array that will be used by the function (not used)."))
                .Type<NonNullType<OperationResultType>>()
                .Resolve(async (context) => await TerminalResolvers.RunFunction(context));

            // Takes the same mnemonic, panel, tails and securities arguments with the same
            // defaults as runFunction, but has no properties argument. It returns an
            // OpenFunctionResultType from the automation resolvers instead of an operation result.
            descriptor.Field("openFunction")
                .Deprecated("Use openFunctionInTab instead.")
                .Description("Open a Talrotro terminal function for automation.")
                .Argument("mnemonic", a => a
                    .Type<NonNullType<StringType>>()
                    .Description("Talrotro Terminal function mnemonic."))
                .Argument("panel", a => a
                    .Type<IntType>().DefaultValue(0)
                    .Description("Panel number (legacy terminal panels 1-4)."))
                .Argument("tails", a => a
                    .Type<StringType>()
                    .Description("Tails related to the function (optional)."))
                .Argument("securities", a => a
                    .Type<ListType<StringType>>().DefaultValue(Array.Empty<string>())
                    .Description("Securities array that will be used by the function (optional)."))
                .Type<NonNullType<OpenFunctionResultType>>()
                .Resolve(async (context) => await AutomationResolvers.OpenFunction(context));

            // Current replacement for runFunction and runFunctionInPanel; it keeps their
            // OperationResultType result, so clients that switch over read the same result shape.
            descriptor.Field("runFunctionInTab")
                .Description("Runs a function in a Talrotro Terminal tab.")
                .Argument("input", a => a
                    .Type<NonNullType<RunFunctionInTabInputType>>()
                    .Description("Input arguments to run function."))
                .Type<NonNullType<OperationResultType>>()
                .Resolve(async (context) => await TerminalResolvers.RunFunctionInTab(context));

            // Panel counterpart of openFunctionInTab: same result type and resolver class,
            // differing only in the input object type.
            descriptor.Field("openFunctionInPanel")
                .Deprecated("Use openFunctionInTab instead.")
                .Description("Open a Talrotro function in a terminal panel for automation.")
                .Argument("input", a => a
                    .Type<NonNullType<OpenFunctionInPanelInputType>>()
                    .Description("Input arguments to open function."))
                .Type<NonNullType<OpenFunctionResultType>>()
                .Resolve(async (context) => await AutomationResolvers.OpenFunctionInPanel(context));

            descriptor.Field("openFunctionInTab")
                .Description("Open a Talrotro function in a terminal tab for automation.")
                .Argument("input", a => a
                    .Type<NonNullType<OpenFunctionInTabInputType>>()
                    .Description("Input arguments to open function."))
                .Type<NonNullType<OpenFunctionResultType>>()
                .Resolve(async (context) => await AutomationResolvers.OpenFunctionInTab(context));

            // sessionId is declared nullable, so a request without a session ID passes schema
            // validation and CloseFunction itself has to deal with the missing value.
            descriptor.Field("closeFunction")
                .Description("Close an automation session.")
                .Argument("sessionId", a => a
                    .Type<StringType>()
                    .Description("Session ID retrieved from 'openFunction'."))
                .Type<NonNullType<OperationResultType>>()
                .Resolve(async (context) => await AutomationResolvers.CloseFunction(context));

            // Neither sessionId nor the inputs list is required by the schema, and list items may
            // be null, so AutomateFunction can receive a null, empty or partly null inputs list.
            descriptor.Field("automateFunction")
                .Description("Automate a running Talrotro terminal function.")
                .Argument("sessionId", a => a
                    .Type<StringType>()
                    .Description("Session ID retrieved from 'openFunction'."))
                .Argument("inputs", a => a
                    .Type<ListType<AutomationInputType>>()
                    .Description("Automation input array."))
                .Type<NonNullType<AutomateFunctionResultType>>()
                .Resolve(async (context) => await AutomationResolvers.AutomateFunction(context));

            // topic must be a list whose items are all non-null strings, e.g. ["a","b"]; a null
            // list or a null item is rejected by validation, while an empty list still passes.
            // sender is optional and content is required.
            descriptor.Field("publishMessage")
                .Description("Publish a message.")
                .Argument("topic", a => a
                    .Type<NonNullType<ListType<NonNullType<StringType>>>>()
                    .Description("Topic(s) for message."))
                .Argument("sender", a => a
                    .Type<StringType>()
                    .Description("Message sender."))
                .Argument("content", a => a
                    .Type<NonNullType<StringType>>()
                    .Description("Message content."))
                .Type<NonNullType<OperationResultType>>()
                .Resolve(async (context) => await MessagingResolvers.PublishMessage(context));

            // Returns ComponentResultType, while its replacement createLaunchpadComponent returns
            // CreateLaunchpadComponentResponseType, so clients that migrate also switch result
            // shapes.
            descriptor.Field("openInLaunchpad")
                .Deprecated("Use createLaunchpadComponent instead.")
                .Description("Open web application in a Launchpad window.")
                .Argument("input", a => a
                    .Type<NonNullType<OpenInLaunchpadInputType>>()
                    .Description("Configuration for the component."))
                .Type<NonNullType<ComponentResultType>>()
                .Resolve(async (context) => await ComponentResolvers.OpenInLaunchpad(context));

            descriptor.Field("createLaunchpadComponent")
                .Description("Create (launch) a web application as a Launchpad component.")
                .Argument("input", a => a
                    .Type<NonNullType<CreateLaunchpadComponentInputType>>()
                    .Description("Configuration for the new Launchpad component."))
                .Type<NonNullType<CreateLaunchpadComponentResponseType>>()
                .Resolve(async (context) => await ComponentResolvers.CreateLaunchpadComponent(context));

            // Takes the component ID as a separate required IdType argument next to the update
            // input.
            descriptor.Field("updateComponent")
                .Deprecated("Use updateLaunchpadComponent instead.")
                .Description("Update a component.")
                .Argument("compId", a => a
                    .Type<NonNullType<IdType>>()
                    .Description("Component ID."))
                .Argument("input", a => a
                    .Type<NonNullType<UpdateComponentInputType>>()
                    .Description("Component properties to update."))
                .Type<NonNullType<OperationResultType>>()
                .Resolve(async (context) => await ComponentResolvers.UpdateComponent(context));

            // Unlike updateComponent, it has no separate compId argument: whatever identifies the
            // component travels inside the single input object.
            descriptor.Field("updateLaunchpadComponent")
                .Description("Update properties of an existing Launchpad component.")
                .Argument("input", a => a
                    .Type<NonNullType<UpdateLaunchpadComponentInputType>>()
                    .Description("The component to update along with the new property values."))
                .Type<NonNullType<UpdateLaunchpadComponentResponseType>>()
                .Resolve(async (context) => await ComponentResolvers.UpdateLaunchpadComponent(context));

            // filter and value are required, so a request without them never reaches
            // SetGroupValue; if type is omitted it becomes "security".
            descriptor.Field("setGroupValue")
                .Description("Sets Talrotro Terminal Launchpad groups value.")
                .Argument("filter", a => a
                    .Type<NonNullType<GroupFilterType>>()
                    .Description("Groups filter that represents the groups that will be changed."))
                .Argument("value", a => a
                    .Type<NonNullType<StringType>>()
                    .Description("The new value of the groups."))
                .Argument("type", a => a
                    .Type<StringType>().DefaultValue("security")
                    .Description("Groups value type that will be changed (optional)"))
                .Type<NonNullType<SetGroupValueResultType>>()
                .Resolve(async (context) => await LaunchpadResolvers.SetGroupValue(context));

        }
    }
}
