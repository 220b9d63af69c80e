// Starts the stand-in analytics service at the address given, else where the app's ServiceReferences.ClientConfig points.
new Stubs.AnalyticsServer(args.FirstOrDefault() ?? "http://127.0.0.1:50631/").Start();
Console.WriteLine("analytics service listening");
Thread.Sleep(Timeout.Infinite);
