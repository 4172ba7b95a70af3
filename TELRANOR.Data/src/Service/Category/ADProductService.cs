using System;
using System.Configuration;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TELRANOR.Model.Models.ChatAI;

namespace TELRANOR.Service.Category
{
    public interface IADProductService
    {
        Task<ADContentResponseModel> GenerateAdContent(CustomerRequestModel request);
    }

    public class ADProductService : IADProductService
    {
        /// <summary>Posts the request to the AI content API (appSettings "ChatAIUrl"; TELRANOR_CHAT_URL, set by run.sh, wins) and reads its answer.
        /// The call completes before the task is returned: Mono's System.Web has no request synchronization context, so an action
        /// resumed on another thread would lose HttpContext.Current and could not find its view.</summary>
        public Task<ADContentResponseModel> GenerateAdContent(CustomerRequestModel request)
        {
            // The environment variable is checked first, so a run can point at another endpoint
            // without editing the config.
            var url = Environment.GetEnvironmentVariable("TELRANOR_CHAT_URL") ?? ConfigurationManager.AppSettings["ChatAIUrl"];
            // UTF-8 applies both to the JSON body sent and to the answer decoded.
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var answer = client.UploadString(url, JsonConvert.SerializeObject(request));
                // The method is not async, so a network or JSON error is thrown from the call
                // itself rather than stored in the task.
                return Task.FromResult(JsonConvert.DeserializeObject<ADContentResponseModel>(answer));
            }
        }
    }
}
