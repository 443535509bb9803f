// Stand-in for the servers the app calls: club backend, app portal, APK download, ZIPOD, weather (issue 4).
Server.StandInServer.Build(args).Run();
