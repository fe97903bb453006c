/*
 * Static GraphQL resolvers that turn automation queries, mutations and one subscription into named
 * requests to a backend service through IServiceRequester, then reshape the JSON replies into
 * result objects. Each request-style resolver runs inside ErrorHandlingWrapper.WithErrorHandling,
 * sends the caller's auth key and origin plus its own arguments with a 30-second startup timeout,
 * and pulls one named property out of the reply with ProcessResponse. The start resolvers hand
 * back a session id, which CloseFunction, AutomateFunction and SubscribeAutomationEvents later
 * take as an argument. Private helpers at the bottom convert manifest, output and event JSON into
 * typed objects. The subscription resolver shares a mutable subscription id and a closed flag
 * between its unsubscribe delegate and its response callback.
 */
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Extensions;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using HotChocolate.Resolvers;
using Microsoft.Extensions.DependencyInjection;
using HotChocolate.Subscriptions;
using Serilog;
using System.Text.Json;

namespace Talrotro.Terminal.TCGraphQLService.Resolvers
{
    public static class AutomationResolvers
    {
        public static bool MsgLogging { get; set; }

        /// <summary>
        /// Starts an automation session for a mnemonic in a numbered panel. It returns the session
        /// id, plus a parsed manifest when the reply carries a non-blank one.
        /// </summary>
        public static async Task<object> OpenFunctionInPanel(IResolverContext context) => await ErrorHandlingWrapper.WithErrorHandling(context, async (serviceRequester) =>
        {
            var query = context.ArgumentValue<OpenFunctionInPanelInput>("input");

            // must come from input
            var pSecurities = new List<string>();

            // add the first security if it's not empty
            if (!string.IsNullOrWhiteSpace(query.Security1))
            {
                // Security2 is only looked at when Security1 is present, so the list holds zero,
                // one or two entries. For example, a blank Security1 with Security2 "X" gives an
                // empty list.
                pSecurities.Add(query.Security1);
                // add the second security if it's not empty
                if (!string.IsNullOrWhiteSpace(query.Security2))
                {
                    pSecurities.Add(query.Security2);
                }
            }

            // map panel from input
            var panel = query.Panel == Panel.ZERO ? 0 : query.Panel == Panel.ONE ? 1 : query.Panel == Panel.TWO ? 2 : query.Panel == Panel.THREE ? 3 : 0;

            // The panel computed above is always 0 to 3, and any Panel value other than ONE, TWO
            // or THREE maps to 0, the same as ZERO.
            var response = await serviceRequester.RequestAsync(
                "startAutomation",
                [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("mnemonic", query.Mnemonic),
                    ("panel", panel),
                    ("tails", query.Tail),
                    ("securities", pSecurities)
                ],
                null,
                startupTimeoutMillis: 30000 //30s
            );

            // A sessionId that reads as a null string becomes an empty SessionId instead of
            // failing.
            var result = serviceRequester.ProcessResponse(response, "sessionId").GetString() ?? string.Empty;
            // The manifest is read from the raw response rather than through ProcessResponse. A
            // missing or blank manifest yields a null Manifest, and ParseManifest is not called.
            var strManifest = response.GetPropStringOrNull("manifest");
            return new SessionResult()
            {
                SessionId = result,
                Manifest = !string.IsNullOrWhiteSpace(strManifest) ? ParseManifest(strManifest) : null
            };
        });

        /// <summary>
        /// Sends the same startAutomation request as the panel variant, but with tabName in place
        /// of panel, and builds its result the same way.
        /// </summary>
        public static async Task<object> OpenFunctionInTab(IResolverContext context) => await ErrorHandlingWrapper.WithErrorHandling(context, async (serviceRequester) =>
        {
            var query = context.ArgumentValue<OpenFunctionInTabInput>("input");

            // make sure the tab name is valid
            if (string.IsNullOrWhiteSpace(query.TabName))
            {
                // The check runs before any request, so a blank tab name starts no session.
                throw new ArgumentException("Invalid tab name.");
            }

            // must come from input
            var pSecurities = new List<string>();

            // add the first security if it's not empty
            if (!string.IsNullOrWhiteSpace(query.Security1))
            {
                // The same rule as the panel variant applies: Security2 is kept only when
                // Security1 is non-blank.
                pSecurities.Add(query.Security1);
                // add the second security if it's not empty
                if (!string.IsNullOrWhiteSpace(query.Security2))
                {
                    pSecurities.Add(query.Security2);
                }
            }

            var response = await serviceRequester.RequestAsync(
                "startAutomation",
                [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("mnemonic", query.Mnemonic),
                    ("tabName", query.TabName),
                    ("tails", query.Tail),
                    ("securities", pSecurities)
                ],
                null,
                startupTimeoutMillis: 30000 //30s
            );

            var result = serviceRequester.ProcessResponse(response, "sessionId").GetString() ?? string.Empty;
            var strManifest = response.GetPropStringOrNull("manifest");
            return new SessionResult()
            {
                SessionId = result,
                Manifest = !string.IsNullOrWhiteSpace(strManifest) ? ParseManifest(strManifest) : null
            };
        });

        /// <summary>
        /// Takes flat arguments instead of an input object. The panel integer is sent exactly as
        /// given, with no 0 to 3 mapping, and the securities array is passed through unfiltered.
        /// </summary>
        public static async Task<object> OpenFunction(IResolverContext context) => await ErrorHandlingWrapper.WithErrorHandling(context, async (serviceRequester) =>
        {
            var response = await serviceRequester.RequestAsync(
                "startAutomation",
                [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("panel", context.ArgumentValue<int>("panel")),
                    ("mnemonic", context.ArgumentValue<string>("mnemonic")),
                    ("tails", context.ArgumentValue<string>("tails")),
                    ("securities", context.ArgumentValue<string[]>("securities"))
                ],
                null,
                startupTimeoutMillis: 30000 //30s
            );

            var result = serviceRequester.ProcessResponse(response, "sessionId").GetString() ?? string.Empty;
            var strManifest = response.GetPropStringOrNull("manifest");
            return new SessionResult()
            {
                SessionId = result,
                Manifest = !string.IsNullOrWhiteSpace(strManifest) ? ParseManifest(strManifest) : null
            };
        });

        /// <summary>
        /// Stops the session named by sessionId through stopAutomation and reports the service's
        /// "closed" flag.
        /// </summary>
        public static async Task<object> CloseFunction(IResolverContext context) => await ErrorHandlingWrapper.WithErrorHandling(context, async (serviceRequester) =>
        {
            var response = await serviceRequester.RequestAsync(
                "stopAutomation",
                [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("sessionId", context.ArgumentValue<string>("sessionId")),
                ],
                null,
                startupTimeoutMillis: 30000 //30s
            );

            // JsonElement.GetBoolean throws InvalidOperationException when "closed" is not a JSON
            // true or false, so any other reply surfaces as an error instead of a false result.
            var result = serviceRequester.ProcessResponse(response, "closed");

            return new Result()
            {
                Succeeded = result.GetBoolean()
            };
        });

        /// <summary>
        /// Wraps the caller's input array in an AutomationRequest under "automation" and runs it
        /// against an existing session. The "outputs" reply is converted by ToAutomationOutputs.
        /// </summary>
        public static async Task<object> AutomateFunction(IResolverContext context) => await ErrorHandlingWrapper.WithErrorHandling(context, async (serviceRequester) =>
        {
            var body = context.ArgumentValue<AutomationInput[]>("inputs");

            var response = await serviceRequester.RequestAsync(
                "runAutomation",
                [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("sessionId", context.ArgumentValue<string>("sessionId")),
                    ("automation", new AutomationRequest() {
                        Inputs = body
                    })
                ],
                null,
                startupTimeoutMillis: 30000 //30s
            );

            var result = serviceRequester.ProcessResponse(response, "outputs");

            // ToAutomationOutputs throws when "outputs" is not an array or any entry has an
            // unknown action, so one bad entry fails the whole call.
            return ToAutomationOutputs(result);
        });

        /// <summary>
        /// Fetches the automation catalog. It arrives as a JSON string that has to be parsed a
        /// second time.
        /// </summary>
        public static async Task<object> QueryCatalog(IResolverContext context) => await ErrorHandlingWrapper.WithErrorHandling(context, async (serviceRequester) =>
        {
            var response = await serviceRequester.RequestAsync(
                "fetchAutomationCatalog",
                [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                ],
                null,
                startupTimeoutMillis: 30000 //30s
            );

            var result = serviceRequester.ProcessResponse(response, "catalog");

            // Parse the result
            var strResult = result.GetString();
            // GetString returns null for a JSON null, which is turned into an explicit error here.
            // A non-string value makes GetString itself throw.
            if (strResult == null)
            {
                throw new Exception("Catalog is null");
            }
            var jsonResult = JsonDocument.Parse(strResult).RootElement;
            var newFunctions = new List<AutomationFunction>();
            // Each property name is a mnemonic. An entry is kept only when its value is an object
            // whose "status" parses as ManifestStatus; Enum.TryParse returns false for a null
            // status, so non-object entries are dropped. For example, "abc": {"status": <valid>}
            // becomes Mnemonic "ABC" with "1.0" as the fallback passed for defaultVersion.
            foreach (var prop in jsonResult.EnumerateObject())
            {
                var status = prop.Value.IsObject() ? prop.Value.GetPropStringOrNull("status") : null;
                if (Enum.TryParse<ManifestStatus>(status, out var manifestStatus))
                {
                    newFunctions.Add(new()
                    {
                        Mnemonic = prop.Name.ToUpper(),
                        Description = prop.Value.IsObject() ? prop.Value.GetPropStringOrNull("description") : null,
                        Version = prop.Value.IsObject() ? prop.Value.GetPropString("defaultVersion", "1.0"): "1.0",
                        Status = manifestStatus
                    });
                }

            }

            return new AutomationCatalog() { Functions = newFunctions };
        });

        /// <summary>
        /// Fetches one manifest by mnemonic and version and parses it with ParseManifest. A null
        /// manifest string becomes an exception.
        /// </summary>
        public static async Task<object> QueryManifest(IResolverContext context) => await ErrorHandlingWrapper.WithErrorHandling(context, async (serviceRequester) =>
        {
            var response = await serviceRequester.RequestAsync(
                "fetchAutomationManifest",
                [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("mnemonic", context.ArgumentValue<string>("mnemonic")),
                    ("version", context.ArgumentValue<string>("version"))
                ],
                null,
                startupTimeoutMillis: 30000 //30s
            );

            var result = serviceRequester.ProcessResponse(response, "manifest");

            // Parse the result
            return result.GetString() is string r ? ParseManifest(r) : throw new Exception("Manifest is null");
        });

        /// <summary>
        /// Registers an unsubscribe delegate, then sends subscribeAutomationEvents with a callback
        /// that runs for every reply on that request. The returned task completes on the first
        /// subscriptionId acknowledgement, or faults on the first exception in the callback.
        /// requestId is set to the id that Request returns.
        /// </summary>
        public static Task<object?> SubscribeAutomationEvents(IResolverContext context, out int requestId)
        {
            // called subId and not requestId because it is the id returned by the service and not the request.
            int subId = 0;
            // Set by the unsubscribe delegate and read by the callback, so an acknowledgement that
            // arrives after the subscription closed can still trigger the service-side
            // unsubscribe.
            bool closed = false;

            var requester = context.Service<IServiceRequester>();
            var logger = context.Service<ILogger>();
            // Subscriptions take their key from SubscriptionUtils.GetSubscriptionAuth rather than
            // Utils.GetAuth, which the other resolvers use.
            string apiKey = SubscriptionUtils.GetSubscriptionAuth(context);
            string origin = Utils.GetOrigin(context);
            // GetService returns null when no IEventGateService is registered, and the callback
            // then falls back to plain topic publishing.
            var eventGate = context.Services.GetService<IEventGateService>();

            var sessionId = context.ArgumentValue<string>("sessionId");
            var filter = context.ArgumentValue<AutomationEventFilter>("filter");

            // This unsubscribe function will be called when this subscription is closed.
            Func<Task> unsubscribe = async () =>
            {
                // Set before the subId check, so a late acknowledgement sees the close and calls
                // this delegate again once it has an id.
                closed = true;
                try
                {
                    // Make sure at least one event was received. If none received yet there is no subId
                    // and this is unnecessary; the acknowledgement runs this again when it arrives.
                    if (subId != 0)
                    {
                        var parameters = new (string, object)[]
                        {
                            ("apiKey", apiKey),
                            ("origin", origin),
                            ("sessionId", sessionId),
                            ("subId", subId),
                        };
                        // Only the "result" property of the reply is read, and any non-boolean
                        // value is logged as false.
                        var response = await requester.RequestAsync("unsubscribeAutomationEvents", parameters, propertyName: "result");
                        bool result = response.IsBoolean() ? response.GetBoolean() : false;

                        logger?.Information($"Unsubscribed from Automation Events with result -> {result}");
                    }
                    else
                    {
                        logger?.Information("Unsubscribed from Automation Events");
                    }
                }
                catch (Exception ex)
                {
                    logger?.Error(ex, "Error during unsubscribe");
                    // The exception is rethrown after logging, while the finally block still
                    // unregisters the delegate whether the call succeeded or not.
                    throw;
                }
                finally
                {
                    SubscriptionUtils.UnregisterUnsubscribe(context);
                }
            };
            // Registered before the request is sent, so a close that happens at any point finds
            // the delegate.
            SubscriptionUtils.RegisterUnsubscribe(context, unsubscribe);

            // If the request throws an exception before completing the first response
            // i.e. if we don't find the subscription id, we need to complete the task
            // with the exception, otherwise GraphQL just leaves the exception unhandled
            // and keeps the connection open with no events been subscribed.
            var completionSource = new TaskCompletionSource<object?>();

            requestId = requester.Request(
                "subscribeAutomationEvents",
                [
                    ("apiKey", apiKey),
                    ("origin", origin),
                    ("sessionId", sessionId),
                    ("filter", filter)
                ],
                // note that this callback is called directly from the connection loop, so no I/O or other
                // calls should be made here unless it is intended for them to be synchronous.
                (ServiceResponse response) =>
                {
                    try
                    {
                        // Any exception from parsing or from the error check falls into the catch
                        // below and can fault the returned task.
                        var json = requester.ParseResponse(response);
                        requester.CheckErrorResponse(json);
                        if (json.IsNumber("subscriptionId"))
                        {
                            // this is the response to the request. When and IF it arrives, it has the subscription ID needed to unsubscribe.
                            subId = json.GetInt32("subscriptionId");
                            // An unsubscribe that ran before this acknowledgement had no id to send, so it runs again now.
                            if (closed) _ = unsubscribe();
                            // TrySetResult only takes effect the first time. Later
                            // acknowledgements leave the already completed task unchanged.
                            completionSource.TrySetResult(new AutomationEvent());
                        }
                        else if (json.IsNull("event"))
                        {
                            // A null event clears the id, so a later unsubscribe skips the service
                            // call and only logs.
                            subId = 0;
                        }
                        else if (json.IsObject("event"))
                        {
                            // It doesn't matter if the response arrives before or after the subscription. All events sent
                            // by the service will be handled here.
                            var newEvent = ToAutomationEvent(json.Get("event"));
                            // Events go to a topic built from the operation name and this
                            // request's id, so only the subscriber tied to this request receives
                            // them.
                            var topicName = IServiceRequester.ComposeTopicName("subscribeAutomationEvents", response.RequestId);
                            // The tasks returned by SendIfUnlockedAsync and SendAsync are not
                            // awaited, which keeps the connection-loop callback from blocking on
                            // publishing.
                            if (eventGate is not null)
                                eventGate.SendIfUnlockedAsync(requester.GetTopicEventSender(), topicName, newEvent);
                            else
                                requester.GetTopicEventSender().SendAsync(topicName, newEvent);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger?.Information(ex.ToString());
                        // Once the task has completed, TrySetException does nothing, so later
                        // errors are only logged.
                        completionSource.TrySetException(ex);
                    }
                },
                null,
                startupTimeoutMillis: 30000 //30s
            );

            // GraphQL awaits this task, so a failure before the acknowledgement reaches the client
            // instead of leaving an idle subscription.
            return completionSource.Task;
        }

        /// <summary>
        /// Converts one event object from the service. A missing "type" is tried as "NONE", and any
        /// type that does not parse throws.
        /// </summary>
        static AutomationEvent ToAutomationEvent(JsonElement elem)
        {
            var eventType = Enum.TryParse<AutomationEventType>(elem.GetPropString("type", "NONE"), out var converted) ? converted : throw new Exception("Invalid Automation Event Type");

            string? target = elem.GetPropStringOrNull("target");
            string? data;
            // Data is always a string. A boolean becomes "True" or "False", a number goes through
            // double.ToString with the current culture (so 3 gives "3"), and anything else is read
            // as a string or null.
            if (elem.IsBoolean("data"))
            {
                data = elem.GetBoolean("data", false).ToString();
            }
            else if (elem.IsNumber("data"))
            {
                data = elem.GetDouble("data", 0).ToString();
            }
            else
            {
                data = elem.GetPropStringOrNull("data");
            }

            return new()
            {
                Event = eventType,
                Target = target,
                Data = data
            };
        }

        /// <summary>
        /// Builds an AutomationManifest from manifest JSON text. "targets" must be a JSON object,
        /// and each property of it becomes one target named by its key.
        /// </summary>
        static AutomationManifest ParseManifest(string input)
        {
            // Parse the result
            var root = JsonDocument.Parse(input).RootElement;

            // targets
            var targets = new List<AutomationTarget>();
            foreach (var prop in root.Get("targets").EnumerateObject())
            {
                // Type stays null when "type" is missing or not a TargetType name, so an unknown
                // type does not reject the manifest.
                TargetType? type = null;
                if (Enum.TryParse<TargetType>(prop.Value.GetPropStringOrNull("type"), out var result))
                {
                    type = result;
                }
                var target = new AutomationTarget()
                {
                    Name = prop.Name,
                    Type = type,
                    Description = prop.Value.GetPropStringOrNull("description")
                };

                // Action names that do not parse are skipped here, unlike the top-level actions
                // below, where one unknown name fails the whole manifest.
                if (prop.Value.IsArray("actions"))
                {
                    var actions = prop.Value.Get("actions").EnumerateArray().Select(elem => elem.GetString()).ToList();

                    var targetActions = new List<AutomationAction>();
                    foreach (var action in actions)
                    {
                        if (Enum.TryParse<AutomationAction>(action, out var res))
                        {
                            targetActions.Add(res);
                        }
                    }
                    target.Actions = targetActions;
                }
                // Each element of "values" goes through GetString, which yields null for JSON null
                // and throws for numbers or other non-string kinds.
                if (prop.Value.IsArray("values")) // only for GET_VALUE
                {
                    target.Values = prop.Value.Get("values").EnumerateArray().Select(elem => elem.GetString()).ToList();
                }

                targets.Add(target);
            }

            // Manifest Actions
            var manifestActions = new List<FunctionAction>();
            // A missing or non-array "actions" leaves the list empty, but every listed action must
            // carry a valid "action" name or parsing throws.
            if (root.IsArray("actions"))
            {
                foreach (JsonElement elem in root.Get("actions").EnumerateArray())
                {
                    var action = Enum.TryParse<AutomationAction>(elem.GetPropStringOrNull("action"), out var converted)
                        ? converted
                        : throw new Exception("Invalid Automation Action");

                    var functionAction = new FunctionAction()
                    {
                        Action = action,
                    };

                    // Values on an action follow the same string-only rule as target values.
                    if (elem.IsArray("values"))
                    {
                        functionAction.Values = elem.Get("values").EnumerateArray().Select(elem => elem.GetString()).ToList();
                    }
                    manifestActions.Add(functionAction);
                }
            }

            // Manifest Status
            Enum.TryParse<ManifestStatus>(root.GetPropString("status", "DISABLED"), out var condition);

            // Status falls back to the string "DISABLED". If that string does not parse, the
            // TryParse result above is default(ManifestStatus), the enum member with value 0. The
            // mnemonic is upper-cased with the invariant culture, and the version falls back to
            // "1".
            return new AutomationManifest()
            {
                Mnemonic = root.GetPropString("mnemonic", "").ToUpperInvariant(),
                Description = root.GetPropStringOrNull("description"),
                Status = condition,
                Version = root.GetPropString("version", "1"),
                Actions = manifestActions,
                Targets = targets
            };
        }

        /// <summary>
        /// Turns the "outputs" array into AutomationOutputs in the same order. A non-array input,
        /// or any element without a parsable action, throws.
        /// </summary>
        static AutomationOutputs ToAutomationOutputs(JsonElement elem)
        {
            if (!elem.IsArray())
                throw new Exception("Invalid AutomateFunction Result");
            // The capacity is set to the array length because every element yields exactly one
            // output or the call throws.
            var outputs = new List<AutomationOutput>(elem.GetArrayLength());
            for (int i = 0, len = elem.GetArrayLength(); i < len; ++i)
            {
                var action = Enum.TryParse<AutomationAction>(elem[i].GetPropStringOrNull("action"), out var converted)
                    ? converted
                    : throw new Exception("Invalid Automation Action");
                var output = new AutomationOutput
                {
                    Action = action,
                    Target = elem[i].GetPropStringOrNull("target"),
                    Result = GetAutomationOutputResult(elem[i], action)
                };
                outputs.Add(output);
            }
            return new AutomationOutputs
            {
                Outputs = outputs
            };
        }
        /// <summary>
        /// Builds the Result for one output entry. An "error" object always means failure, and
        /// anything else counts as success.
        /// </summary>
        static Result GetAutomationOutputResult(JsonElement element, AutomationAction action)
        {
            var error = element.Get("error");

            if (error.IsObject())
            {
                // Details joins code and message with " - ". For example, code "TIMEOUT" with
                // message "slow" gives "TIMEOUT - slow", and a missing code falls back to "ERROR".
                var category = error.GetPropString("code", "ERROR");
                var message = error.GetPropString("message", "An unexpected error occurred.");

                return new Result()
                {
                    Succeeded = false,
                    Details = $"{category} - {message}"
                };
            }
            else
            {
                string? result = null;
                // Only GET_VALUE outputs carry a value. For every other action, a successful
                // Result has null Details.
                if (action == AutomationAction.GET_VALUE)
                {
                    // The value is stringified like event data: a boolean becomes "True" or
                    // "False", a number goes through double.ToString, and anything else is read
                    // with an empty-string fallback.
                    if (element.IsBoolean("result"))
                    {
                        result = element.GetBoolean("result", false).ToString();
                    }
                    else if (element.IsNumber("result"))
                    {
                        result = element.GetDouble("result", 0).ToString();
                    }
                    else
                    {
                        result = element.GetPropString("result", "");
                    }

                }

                return new Result()
                {
                    Succeeded = true,
                    Details = result
                };
            }
        }
    }
}
