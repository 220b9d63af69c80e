// Serves the pictures of a folder as a web album: WebAlbums <folder> [address].
var server = new Stubs.WebAlbumsServer(args.Length > 1 ? args[1] : "http://127.0.0.1:50632/", args[0]).Start();
Console.WriteLine("web album at " + server.Address + "feed");
Thread.Sleep(Timeout.Infinite);
