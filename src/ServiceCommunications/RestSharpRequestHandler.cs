using System;
using System.Threading;
using System.Threading.Tasks;
using EVTAVAN.ARC.Engine.Models;
using RestSharp;
using RestSharp.Authenticators;

namespace EVTAVAN.ARC.Engine.ServiceCommunications
{
    /// <summary>
    /// Sends a client's REST request with the connection model's address, credentials,
    /// certificates and timeout, and hands the answer back through the client's callbacks.
    /// </summary>
    public class RestSharpRequestHandler
    {
        private RestSharpConnectionModel _ConnectionModel;

        /// <summary>
        /// A null model sends without base address, credentials or certificates, so the request's
        /// resource must then be an absolute URL.
        /// </summary>
        public RestSharpRequestHandler(RestSharpConnectionModel connectionModel)
        {
            _ConnectionModel = connectionModel;
        }

        /// <summary>
        /// Sends the request without waiting for it. A successful (2xx) answer goes to
        /// AsyncReqSuccessCallback; a transport error, a non-2xx status or a request that cannot
        /// be built goes to AsyncReqFailCallback with its message.
        /// </summary>
        public void ExecuteAsync(IRestRequest request, IClientInformation clientInformation)
        {
            Task<IRestResponse> sendTask;
            try
            {
                sendTask = CreateClient().ExecuteAsync(request, CancellationToken.None);
            }
            catch (Exception ex)
            {
                clientInformation.AsyncReqFailCallback(ex.Message);
                return;
            }

            sendTask.ContinueWith(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    clientInformation.AsyncReqFailCallback(task.IsFaulted ? task.Exception.GetBaseException().Message : "Request cancelled");
                    return;
                }

                IRestResponse response = task.Result;
                if (response.IsSuccessful)
                    clientInformation.AsyncReqSuccessCallback(response);
                else if (!string.IsNullOrEmpty(response.ErrorMessage))
                    clientInformation.AsyncReqFailCallback(response.ErrorMessage);
                else
                    clientInformation.AsyncReqFailCallback(string.Format("{0} {1} {2}", (int)response.StatusCode, response.StatusDescription, response.Content).Trim());
            });
        }

        private RestClient CreateClient()
        {
            RestClient client = new RestClient();
            if (_ConnectionModel == null)
                return client;

            if (!string.IsNullOrEmpty(_ConnectionModel.Url))
                client.BaseUrl = new Uri(_ConnectionModel.Url);
            if (!string.IsNullOrEmpty(_ConnectionModel.UserID))
                client.Authenticator = new HttpBasicAuthenticator(_ConnectionModel.UserID, _ConnectionModel.Password);
            if (_ConnectionModel.ClientCertificateCollection != null)
                client.ClientCertificates = _ConnectionModel.ClientCertificateCollection;
            if (_ConnectionModel.Timeout > 0)
                client.Timeout = _ConnectionModel.Timeout;
            return client;
        }
    }
}
