// Starts the drug-data service replacement at the address given (http://127.0.0.1:5080 when none is).
using DrugData;

var server = await DrugDataServer.StartAsync(args.FirstOrDefault() ?? "http://127.0.0.1:5080");
Console.WriteLine($"Drug-data service replacement at {server.Urls.First()}");
await server.WaitForShutdownAsync();
