/*
 * Runs terminal functions through the backend's runFunction call and returns a Result built from
 * the reply's boolean. RunFunction passes its arguments through as given, including a numeric
 * panel and function properties. RunFunctionInPanel and RunFunctionInTab build the request from an
 * input object instead. They collect up to two securities, target either a panel number or a named
 * tab, and send no properties.
 */
namespace Talrotro.Terminal.TCGraphQLService.Resolvers;

using System.Collections.Generic;
using System.Text.Json;
using HotChocolate.Resolvers;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Services;

public static class TerminalResolvers
{
    public static async Task<object> RunFunction(
        IResolverContext context)
        => await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                // Properties are sent as the FunctionProperty array from the argument; the panel,
                // mnemonic, tails and securities values are forwarded without checks.
                var properties = context.ArgumentValue<FunctionProperty[]>("properties");
                var data = await serviceRequester.RequestAsync("runFunction", [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("panel", context.ArgumentValue<int>("panel")),
                    ("mnemonic", context.ArgumentValue<string>("mnemonic")),
                    ("tails", context.ArgumentValue<string>("tails")),
                    ("securities", context.ArgumentValue<string[]>("securities")),
                    ("properties", properties),
                ]);

                var result = serviceRequester.ProcessResponse(data, "result");
                return new Result
                {
                    Succeeded = result.GetBoolean(),
                };
            }
        );

    public static async Task<object> RunFunctionInPanel(
        IResolverContext context)
        => await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                var input = context.ArgumentValue<RunFunctionInPanelInput>("input");

                // Security2 is read only when Security1 is present, so the list never has a gap.
                // Security1 "A" with Security2 "B" gives ["A","B"]; a blank Security1 with
                // Security2 "B" gives an empty list.
                var securities = new List<string>();
                if (!string.IsNullOrWhiteSpace(input.Security1))
                {
                    securities.Add(input.Security1);
                    if (!string.IsNullOrWhiteSpace(input.Security2))
                    {
                        securities.Add(input.Security2);
                    }
                }

                // Maps the Panel enum to the backend panel number: ZERO gives 0, ONE gives 1, TWO
                // gives 2, THREE gives 3. Any other value also gives 0, the same as ZERO.
                var panelInt = input.Panel == Panel.ZERO ? 0
                             : input.Panel == Panel.ONE ? 1
                             : input.Panel == Panel.TWO ? 2
                             : input.Panel == Panel.THREE ? 3
                             : 0;

                // Sends panel where RunFunctionInTab sends tabName; every other key of the two
                // requests is the same.
                var data = await serviceRequester.RequestAsync("runFunction", [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("mnemonic", input.Mnemonic),
                    ("panel", panelInt),
                    ("tails", input.Tail),
                    ("securities", securities),
                ]);

                var result = serviceRequester.ProcessResponse(data, "result");
                return new Result
                {
                    Succeeded = result.GetBoolean(),
                };

            }
        );

    public static async Task<object> RunFunctionInTab(
        IResolverContext context)
        => await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                var input = context.ArgumentValue<RunFunctionInTabInput>("input");

                // A null, empty or whitespace tab name throws ArgumentException before any backend
                // request is made, inside the error-handling wrapper.
                if (string.IsNullOrWhiteSpace(input.TabName))
                {
                    throw new System.ArgumentException("Invalid tab name.");
                }

                var securities = new List<string>();
                if (!string.IsNullOrWhiteSpace(input.Security1))
                {
                    securities.Add(input.Security1);
                    if (!string.IsNullOrWhiteSpace(input.Security2))
                    {
                        securities.Add(input.Security2);
                    }
                }

                var data = await serviceRequester.RequestAsync("runFunction", [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("mnemonic", input.Mnemonic),
                    ("tabName", input.TabName),
                    ("tails", input.Tail),
                    ("securities", securities),
                ]);

                // GetBoolean throws when 'result' is not a JSON boolean, so a malformed reply
                // fails rather than reporting false.
                var result = serviceRequester.ProcessResponse(data, "result");
                return new Result
                {
                    Succeeded = result.GetBoolean(),
                };
            }
        );
}
