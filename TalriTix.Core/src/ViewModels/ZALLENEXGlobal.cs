using System;

namespace TalriTix.Core.ViewModels.Global
{
    public static class ZALLENEXGlobal
    {
        // The backend's address comes from the setting TALRITIX_API_URL; without it, this machine.
        public static string apiUrl = Environment.GetEnvironmentVariable("TALRITIX_API_URL") ?? "http://127.0.0.1:5080/api/";

        public static string ProjectId;
        public static string ProjectName;
        public static string ParentID;
        public static string FileName;
        public static string textForGlobalSearch;
    }
}
