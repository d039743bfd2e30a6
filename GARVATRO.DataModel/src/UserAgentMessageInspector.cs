/*
 * Ensures each outgoing WCF request carries a User-Agent HTTP header, with its value taken from
 * GARVATRODataModel.Platform.UserAgent(). BeforeSendRequest reuses the message's existing HTTP
 * request property if one is present and fills the header only when it is empty. Otherwise it
 * creates a new property with the header and attaches it to the message. Replies pass through
 * unchanged.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace GARVATRO.DataModel
{
    public class UserAgentMessageInspector : IClientMessageInspector
    {
        #region Constructor

        public UserAgentMessageInspector()
        {
        }

        #endregion

        #region IClientMessageInspector members

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // we really don't care about the reply...
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            HttpRequestMessageProperty requestMessage;
            object requestMessageProperty;

            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out requestMessageProperty))
            {
                requestMessage = requestMessageProperty as HttpRequestMessageProperty;
                // A User-Agent value the caller already set is kept, and only a missing or empty
                // one is filled in.
                if (String.IsNullOrEmpty(requestMessage.Headers["User-Agent"]))
                {
                    requestMessage.Headers["User-Agent"] = GARVATRODataModel.Platform.UserAgent();
                }
            }
            else
            {
                requestMessage = new HttpRequestMessageProperty();
                requestMessage.Headers["User-Agent"] = GARVATRODataModel.Platform.UserAgent();
                request.Properties.Add(HttpRequestMessageProperty.Name, requestMessage);
            }

            // The null correlation state goes to AfterReceiveReply, which does nothing with it.
            return null;
        }

        #endregion
    }
}
