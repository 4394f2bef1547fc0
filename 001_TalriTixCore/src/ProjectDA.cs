using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using TalriTix.Core.Providers;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Core
{
    public static class ProjectDA
    {
        public static Response<PlanRoom> GetProjectRoot(string passportKey, int projectId)
        {
            return GetPlanRoom(string.Format(ZALLENEXGlobal.apiUrl + "project/{0}/planRoom?PassportKey={1}", projectId, WebUtility.UrlEncode(passportKey)));
        }

        public static Response<PlanRoom> GetProjectSubfoldersAndFiles(string passportKey, int projectId, int folderKey)
        {
            return GetPlanRoom(string.Format(ZALLENEXGlobal.apiUrl + "project/{0}/planRoom/folder/{1}?PassportKey={2}", projectId, folderKey, WebUtility.UrlEncode(passportKey)));
        }

        static Response<PlanRoom> GetPlanRoom(string url)
        {
            var response = new Response<PlanRoom>();
            try
            {
                var message = WebResponseProvider.Get(url);
                response.HandleHttpResponseMessage(message);
            }
            catch (AggregateException aggEx)
            {
                aggEx.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    }
                    return true;
                }); //handle aggregate exceptions
            }
            catch (JsonException ex)
            {
                response.SetStatus(StatusCode.SerializationError, ex.Message);
            }
            return response;
        }

        public static Response<ZALLENEXFile> PostProjectPlanRoomFile(ZALLENEXFile file, bool overWrite)
        {
            var response = new Response<ZALLENEXFile>();
            try
            {
                var url = string.Format(ZALLENEXGlobal.apiUrl + "project/{0}/planRoom/folder/{1}/file?PassportKey={2}&Overwrite={3}",
                    file.ProjectId, file.ParentId, WebUtility.UrlEncode(User.Instance.passportKey), overWrite);
                var content = new StringContent(file.SerializeToJSON(), Encoding.UTF8, "application/json");
                var message = WebResponseProvider.Post(url, content);
                response.HandleHttpResponseMessage(message);
            }
            catch (AggregateException aggEx)
            {
                aggEx.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    }
                    return true;
                }); //handle aggregate exceptions
            }
            catch (JsonException ex)
            {
                response.SetStatus(StatusCode.SerializationError, ex.Message);
            }
            return response;
        }

        public static Response<PlanRoom> PostProjectPlanRoomFolder(string projectId, List<string> folderNames, string parentFolderKey)
        {
            var response = new Response<PlanRoom>();
            try
            {
                var url = string.Format(ZALLENEXGlobal.apiUrl + "project/{0}/planRoom/folder/{1}?PassportKey={2}",
                    WebUtility.UrlEncode(projectId), WebUtility.UrlEncode(parentFolderKey), WebUtility.UrlEncode(User.Instance.passportKey));
                var content = new StringContent(new { names = folderNames }.SerializeToJSON(), Encoding.UTF8, "application/json");
                var message = WebResponseProvider.Post(url, content);
                response.HandleHttpResponseMessage(message);
            }
            catch (AggregateException aggEx)
            {
                aggEx.Handle(x =>
                {
                    if (x is WebException)
                    {
                        response.SetStatus(StatusCode.NetworkError, x.Message);
                    }
                    return true;
                }); //handle aggregate exceptions
            }
            catch (JsonException ex)
            {
                response.SetStatus(StatusCode.SerializationError, ex.Message);
            }
            return response;
        }
    }
}
