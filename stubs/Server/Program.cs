// Stand-in of the remote servers, started as:
// dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 stubs/Server/data
var pasta = args.Where((a, i) => !a.StartsWith("--") && (i == 0 || !args[i - 1].StartsWith("--"))).LastOrDefault() ?? "data";
Servidor.Criar(args, pasta).Run();
