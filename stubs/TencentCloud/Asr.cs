// Stand-in for the Tencent Cloud ASR SDK (not served by any registry here): only the members the
// program calls. Speech recognition can't be had here, so a task's result is the transcript that
// the service stand-in keeps for audio it rendered, read from "<audio url>.txt"; audio without one
// ends in Status 3 (failed).
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using TencentCloud.Asr.V20190614.Models;
using TencentCloud.Common;
using TencentCloud.Common.Profile;

namespace TencentCloud.Common
{
    public class Credential
    {
        public string SecretId { get; set; }
        public string SecretKey { get; set; }
    }

    public abstract class AbstractModel
    {
        public static string ToJsonString(AbstractModel model) => JsonConvert.SerializeObject(model);
    }
}

namespace TencentCloud.Common.Profile
{
    public class HttpProfile
    {
        public string Endpoint { get; set; }
    }

    public class ClientProfile
    {
        public HttpProfile HttpProfile { get; set; }
    }
}

namespace TencentCloud.Asr.V20190614.Models
{
    public class CreateRecTaskRequest : AbstractModel
    {
        public string EngineModelType { get; set; }
        public long ChannelNum { get; set; }
        public long SpeakerDiarization { get; set; }
        public long SpeakerNumber { get; set; }
        public long ResTextFormat { get; set; }
        public long SourceType { get; set; }
        public string Url { get; set; }
    }

    public class Task
    {
        public ulong TaskId { get; set; }
    }

    public class CreateRecTaskResponse : AbstractModel
    {
        public Task Data { get; set; }
    }

    public class DescribeTaskStatusRequest : AbstractModel
    {
        public ulong TaskId { get; set; }
    }

    public class TaskStatus
    {
        public ulong TaskId { get; set; }
        /// <summary>0 waiting, 1 running, 2 done, 3 failed.</summary>
        public long Status { get; set; }
        public string Result { get; set; }
    }

    public class DescribeTaskStatusResponse : AbstractModel
    {
        public TaskStatus Data { get; set; }
    }
}

namespace TencentCloud.Asr.V20190614
{
    public class AsrClient
    {
        private static readonly HttpClient http = new HttpClient();
        private static readonly ConcurrentDictionary<ulong, string> results = new ConcurrentDictionary<ulong, string>();
        private static long lastTaskId;

        public AsrClient(Credential credential, string region, ClientProfile profile)
        {
        }

        public CreateRecTaskResponse CreateRecTaskSync(CreateRecTaskRequest request)
        {
            var taskId = (ulong)Interlocked.Increment(ref lastTaskId);
            string transcript = null;
            try
            {
                var reply = http.GetAsync(request.Url + ".txt").GetAwaiter().GetResult();
                if (reply.IsSuccessStatusCode)
                {
                    transcript = reply.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (HttpRequestException)
            {
            }
            results[taskId] = transcript;
            return new CreateRecTaskResponse { Data = new Models.Task { TaskId = taskId } };
        }

        public DescribeTaskStatusResponse DescribeTaskStatusSync(DescribeTaskStatusRequest request)
        {
            results.TryGetValue(request.TaskId, out var transcript);
            return new DescribeTaskStatusResponse
            {
                Data = new TaskStatus { TaskId = request.TaskId, Status = transcript == null ? 3 : 2, Result = transcript }
            };
        }
    }
}
