// Starts the plug-in the way its GraphQL server would (see ExampleHost), on the address given with
// --urls. A line on standard input works the Terminal stand-in's switch: "lock" or "unlock" its
// lock, "stop" or "start" the Terminal itself.
using TerminalStandIn;

var app = ExampleHost.Build(args);
var terminalLock = app.Services.GetRequiredService<TerminalLock>();
var terminal = app.Services.GetRequiredService<Terminal>();
_ = Task.Run(async () =>
{
  while (await Console.In.ReadLineAsync() is { } line)
  {
    switch (line.Trim())
    {
      case "lock": await terminalLock.SetLockedAsync(true); break;
      case "unlock": await terminalLock.SetLockedAsync(false); break;
      case "stop": terminal.Stop(); break;
      case "start": terminal.Start(); break;
    }
  }
});
app.Run();
