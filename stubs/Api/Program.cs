// Replaces the app's web API and blob storage host: starts the loopback server (address from --urls).
MiteMex.Api.ApiServer.Build(args).Run();
