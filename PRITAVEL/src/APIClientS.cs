/*
 * Wraps one shared HttpClient that talks to an LPFR device at the base address in
 * SettingsS.Ins.lpfrIP, blocking on every request. Init must run before any lpfr_ call, because it
 * is the only place the client is created. lpfr_attention, lpfr_status and lpfr_pin set
 * LPFR_CONNECTED to true when a reply arrives and to false when the call throws. Setting it to
 * false also tells the main form through RestS. lpfr_invoice posts an invoice and, if the reply
 * has no "signature", fetches the stored result again by request id through lpfr_invoice_get.
 */
using System;
using System.Text;
using System.Net.Http;

namespace PRITAVEL
{
    class APIClientS
    {
        private static readonly object slock = new object();
        /// <summary>
        /// Created lazily by Ins, and never replaced after that.
        /// </summary>
        private static APIClientS instance = null;
        private HttpClient client;

        public bool lpfrConnected;

        private APIClientS()
        {
            
        }

        public static APIClientS Ins
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed the outer check from creating two instances.
                if (instance == null)
                {
                    lock (slock) 
                    {
                        if (instance == null)
                        {
                            instance = new APIClientS();
                        }
                    }
                }

                return instance;
            }
        }

        public bool LPFR_CONNECTED 
        { 
            get { return lpfrConnected; }
            // Every assignment of false calls OnLpfrDisconnected, even when the flag was already
            // false, so repeated failures notify the form each time.
            set
            {
                lpfrConnected = value;
                if (!value)
                {
                    RestS.Ins.mainForm.OnLpfrDisconnected();
                }
            } 
        }

        public void Init()
        {
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls13 | System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;
            // This handler is process-wide on ServicePointManager and rejects any certificate that
            // has a policy error.
            System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;

            System.Net.ServicePointManager.DefaultConnectionLimit = 9999;

            var handler = new System.Net.Http.HttpClientHandler()
            {
                ClientCertificateOptions = System.Net.Http.ClientCertificateOption.Manual,
                SslProtocols = System.Security.Authentication.SslProtocols.Tls12,
            };

            // Requests made through this HttpClient are checked by this callback, which also
            // accepts only certificates with no policy errors.
            handler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) =>
            {
                return policyErrors == System.Net.Security.SslPolicyErrors.None;
            };

            client = new System.Net.Http.HttpClient(handler);
            // A request that takes longer than 10 seconds throws. The callers catch it as a
            // failure, and most of them then mark the LPFR as disconnected.
            client.Timeout = TimeSpan.FromSeconds(10);
        }

        public bool lpfr_attention()
        {
            bool result = false;
            try
            {
                // The HTTP status code is not checked. Any reply, even an error status, counts as
                // connected, and only an exception marks the device as disconnected.
                client.GetAsync(SettingsS.Ins.lpfrIP+"/attention").GetAwaiter().GetResult();
                LPFR_CONNECTED = true;
                result = true;
            }
            catch (Exception e)
            {
                LPFR_CONNECTED = false;
            }
            return result;
        }

        public bool lpfr_status(out string response)
        {
            HttpResponseMessage statusR;
            bool result = false;

            try
            {
                var status = client.GetAsync(SettingsS.Ins.lpfrIP + "/status").GetAwaiter();

                statusR = status.GetResult();

                // On failure, response holds the exception message instead of a body, so callers
                // must check the return value before they parse it.
                response = statusR.Content.ReadAsStringAsync().Result;
                LPFR_CONNECTED = true;
                result = true;
            }
            catch (Exception e)
            {
                response = e.Message;
                LPFR_CONNECTED = false;
            }
            return result;
        }

        public bool lpfr_pin(string pin, out string response)
        {
            bool result = false;
            try
            {
                // The PIN string is sent as the request body exactly as given, with ASCII encoding
                // and a JSON content type.
                var content = new StringContent(pin, Encoding.ASCII, "application/json");
                var pinG = client.PostAsync(SettingsS.Ins.lpfrIP + "/pin", content).GetAwaiter();

                HttpResponseMessage pinRG = pinG.GetResult();

                response = pinRG.Content.ReadAsStringAsync().Result;

                LPFR_CONNECTED = true;
                result = true;
            }
            catch (Exception e)
            {
                response = e.Message;
                LPFR_CONNECTED = false;
            }
            return result;
        }

        public bool lpfr_invoice(string invoiceRequestRaw, string headerRequestId, out string response)
        {
            bool result = false;
            try
            {
                var content = new StringContent(invoiceRequestRaw, Encoding.UTF8, "application/json");
                // The LPFR keeps the reply under this id, which lpfr_invoice_get asks for below.
                content.Headers.Add("RequestId", headerRequestId);
                var req = client.PostAsync(SettingsS.Ins.lpfrIP + "/invoices", content).GetAwaiter();

                var responseReq = req.GetResult();

                response = responseReq.Content.ReadAsStringAsync().Result;
                client.DefaultRequestHeaders.Remove("Accept-Language");
                result = true;

                // Success is judged only by the body containing "signature". Without it and with
                // an empty id, the result is false and response keeps the raw body.
                if (!response.Contains("signature"))
                {
                    if (headerRequestId.Length > 0)
                    {
                        result = lpfr_invoice_get(headerRequestId, out response);
                    } else
                    {
                        result = false;
                    }
                }

            }
            catch (Exception e)
            {
                // After a throw, such as a timeout, a non-empty id gives one GET attempt, and
                // response then comes from that call. LPFR_CONNECTED is not changed on any path in
                // this method.
                if (headerRequestId.Length > 0)
                {
                    result = lpfr_invoice_get(headerRequestId, out response);
                } else
                {
                    response = e.Message;
                    result = false;
                }
            }

            return result;
        }

        public bool lpfr_invoice_get(string headerRequestId, out string response)
        {
            try
            {
                var req = client.GetAsync(SettingsS.Ins.lpfrIP + "/invoices/" + headerRequestId).GetAwaiter();

                HttpResponseMessage responseReq = req.GetResult();

                response = responseReq.Content.ReadAsStringAsync().Result;
                client.DefaultRequestHeaders.Remove("Accept-Language");

                // A reply without "signature" returns false, with response holding the body that
                // was received.
                if (!response.Contains("signature"))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                response = e.Message;
                return false;
            }
            

            return true;
        }
    }
}
