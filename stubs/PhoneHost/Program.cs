// The start: launches the app at the manifest's first page, or at the address given (as a pinned tile does),
// runs it and prints its screen.
using PhoneHost;

var host = new Host().Launch(args.FirstOrDefault());
Thread.Sleep(1000);
host.Run();
Console.WriteLine(host.Screen());
host.Close();
