// Stand-in of the school's API server: starts it, e.g. `dotnet run -- --urls http://127.0.0.1:5080`.
SchoolApi.Server.Create(args).Run();
