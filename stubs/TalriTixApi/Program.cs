// Stand-in for the TalriTix REST backend (not to be had here): serves what Core's DA classes call, from an in-memory store.
TalriTixApi.ApiServer.Build(args).Run();
