/*
 * Queues usage-count records in a local JSON cache file and uploads them one at a time to a
 * telemetry endpoint, but only while the user profile allows sending usage information. Add
 * appends a record on a background task. SendLog reads the cache, posts each record, then removes
 * just those that got an OK reply. Every read-modify-write of the cache is done under one lock,
 * and the single instance shares one HttpClient.
 */
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Services;

namespace TelmeVo.Core.Models.Utils
{
    public class LoggerManager
    {
        private static readonly LoggerManager instance = new();
        public static LoggerManager Instance => instance;
        /// <summary>
        /// Used unless USAGE_LOG_URL holds a non-empty value.
        /// </summary>
        private const string TargetUrl = "https://telemetry.example/logsave/upload";
        private const string AppKey = "YOUR_APP_KEY";
        private readonly HttpClient httpClient;
        /// <summary>
        /// Resolved on each use, so the cache follows the current MyCreationSavePath.
        /// </summary>
        private string LocalLogFilePath => System.IO.Path.Combine(ICM.Resolve<IEnvironmentService>().MyCreationSavePath, "logger.cache");
        private readonly object locker = new();

        private LoggerManager()
        {

            // Redirects are not followed, so a 3xx reply counts as a failed send. Each request
            // gives up after one minute.
            httpClient = new HttpClient(new HttpClientHandler() { AllowAutoRedirect = false })
            {
                Timeout = TimeSpan.FromMinutes(1)
            };
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("cxx", AppKey);
        }

        public Task Add(LoggerInfo info)
        {
            return Task.Run(() =>
            {
                // Checked when the task runs. With sending turned off, the record is dropped, not
                // cached.
                if (!DataContext.Instance.UserProfile.AllowSendUsageInformation)
                {
                    return;
                }
                SaveToLocal(info);
            });
        }

        /// <summary>
        /// The caller cannot await this method. SendLog starts only after the new record has been
        /// cached.
        /// </summary>
        public async void SendLogAsync()
        {
            await Instance.Add(new LoggerInfo { Count = 1 });
            SendLog();
        }

        public void SendLog()
        {
            // Returns before any upload. Records are sent in turn, and a record whose send fails
            // stays cached for the next call.
            Task.Run(async () =>
            {
                if (!DataContext.Instance.UserProfile.AllowSendUsageInformation)
                {
                    return;
                }
                var logs = LoadFromLocal();
                List<LoggerInfo> sentList = new();

                // 尝试上传
                foreach (var item in logs)
                {
                    if (await SendToServer(item))
                    {
                        sentList.Add(item);
                    }
                }

                try
                {
                    lock (locker)
                    {
                        // The file is read again under the lock, because SaveToLocal may have
                        // appended during the uploads. If this fails, the sent records stay cached
                        // and are sent again later.
                        var list = JsonConvert.DeserializeObject<List<LoggerInfo>>(ICM.Resolve<IFileService>().ReadAllText(LocalLogFilePath, false)) ?? new List<LoggerInfo>();
                        // ⚠️关键：只删掉已发送成功的部分，防止覆盖掉其他线程刚写入的新数据
                        list.RemoveAll(p => sentList.Exists(s => s.UUID == p.UUID));
                        ICM.Resolve<IFileService>().WriteAllText(LocalLogFilePath, JsonConvert.SerializeObject(list), false);
                    }
                }
                catch { }
            });
        }

        private async Task<bool> SendToServer(LoggerInfo info)
        {
            // Every post carries the profile's UserUUID and a fixed app name and version. The
            // record's UUID is not sent, and common.count is sent only when above zero.
            var msg = new Dictionary<string, object>
            {
                ["common.terminal.clientId"] = DataContext.Instance.UserProfile.UserUUID,
                ["common.appName"] = "CXX",
                ["common.appVersion"] = "1.0"
            };

            
            if (info.Count > 0)
            {
                msg.Add("common.count", info.Count);
            }
            
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(msg));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                // A run or test points the upload at a receiver of its own (setting USAGE_LOG_URL)
                var response = await httpClient.PostAsync(Environment.GetEnvironmentVariable("USAGE_LOG_URL") is { Length: > 0 } url ? url : TargetUrl, content);
                // Only a 200 reply counts as delivered. Any other status or an exception keeps the
                // record.
                return response.StatusCode == System.Net.HttpStatusCode.OK;
            }
            catch { return false; }
        }

        [JsonObject]
        public class LoggerInfo
        {
            /// <summary>
            /// 统计数
            /// </summary>
            [JsonProperty("common.count")]
            public int Count { get; set; }

            [JsonProperty("uuid")]
            public string UUID = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// An unreadable or missing cache gives an empty list, so SaveToLocal would then overwrite
        /// the file with only its new record.
        /// </summary>
        private List<LoggerInfo> LoadFromLocal()
        {
            try
            {
                // Monitor locks are re-entrant, so SaveToLocal can call this while already holding
                // locker.
                lock (locker)
                {
                    return JsonConvert.DeserializeObject<List<LoggerInfo>>(ICM.Resolve<IFileService>().ReadAllText(LocalLogFilePath, false)) ?? new List<LoggerInfo>();
                }
            }
            catch { return new List<LoggerInfo>(); }
        }

        private void SaveToLocal(LoggerInfo info)
        {
            try
            {
                // The read and the write are locked together, so two saves running at once, or a
                // save and SendLog's removal, do not write from the same old list.
                lock (locker)
                {
                    var list = LoadFromLocal();
                    list.Add(info);
                    var json = JsonConvert.SerializeObject(list);
                    ICM.Resolve<IFileService>().WriteAllText(LocalLogFilePath, json, false);
                }
            }
            catch { }
        }
    }
}
