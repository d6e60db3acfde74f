/*
 * Talks to a VSDC HTTP API using a client certificate loaded from a PFX file and a PAC request
 * header. Init reads the stored settings, and SetVSDCSettings then parses the certificate into the
 * last* fields, chooses the base URL and builds the shared HttpClient. The request methods need a
 * working client. On failure they return "greska", an exception message or false rather than
 * throwing. VSDC_Invoices_POST falls back to VSDC_Invoices_GET with the same request ID when the
 * POST gives no signed result.
 */
using DnsClient;
using PRITAVEL.Singletons;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Text;

namespace PRITAVEL.VPFR
{
    class VSDCApiClientS
    {
        private static readonly object slock = new object();
        private static VSDCApiClientS instance = null;
        /// <summary>
        /// This is the same object passed to SetVSDCSettings, so the vsdcUrl written there is also
        /// seen by the caller's VSDCConfig.
        /// </summary>
        public VSDCConfig settings;
        /// <summary>
        /// Replaced on each SetVSDCSettings call that reaches client creation, and the previous
        /// client is disposed first.
        /// </summary>
        HttpClient client;
        /// <summary>
        /// VSDC_Status and IsVPFRAvailable check this flag. The other request methods only check
        /// that client is not null.
        /// </summary>
        public bool configured = false;
        /// <summary>
        /// Created once on the first IsVPFRAvailable call, so the timeout from that call's ms
        /// argument applies to all later lookups.
        /// </summary>
        DnsClient.LookupClientOptions dnsOptions;
        LookupClient dns;
        /// <summary>
        /// The four last* fields hold values read from the most recently loaded certificate. They
        /// are reset to "" at the start of each SetVSDCSettings call.
        /// </summary>
        public string lastNazivProdajnogMesta = "";
        public string lastNazivPoslovnogSubjekta = "";
        public string lastJID = "";
        public string lastPIB = "";

        private VSDCApiClientS()
        {
         
        }


        public static VSDCApiClientS Instance
        {
            get
            {
                if (instance == null)
                {
                  lock (slock)
                    {
                        if (instance == null)
                        {
                            instance = new VSDCApiClientS();
                        }
                    }
                }

                return instance;
            }
        }


        public void Init()
        {
            try
            {
                // If the file is missing nothing happens, and settings and client stay null. The
                // file text is passed through StringProtectS.Instance.Decrypt before JSON
                // deserialization, and the bool returned by SetVSDCSettings is ignored.
                string vsdcStartSettings = FileS.GetAppBaseDir() + "\\data\\vsdcSettings.json";
                if (File.Exists(vsdcStartSettings))
                {
                    settings = JsonConvert.DeserializeObject<VSDCConfig>(StringProtectS.Instance.Decrypt(FileS.ReadAllText(vsdcStartSettings)));
                    SetVSDCSettings(settings);
                }
            }
            catch (Exception ex)
            {
                LoggerS.LogError("Failed to read vsdc startup config: " + ex.Message);
            }
        }


        /// <summary>
        /// Any exception returns false, with configured left false and the UI told it is
        /// unconfigured. The old client stays in place if the failure happens before the new client
        /// is created.
        /// </summary>
        public bool SetVSDCSettings(VSDCConfig s)
        {
            try
            {
                // The flag and UI are cleared first, so a failure part way through leaves the
                // client marked as not configured.
                configured = false;
                RestS.Ins.mainForm.UpdateVPFRConfiguredUI(false);
                lastNazivProdajnogMesta = "";
                lastNazivPoslovnogSubjekta = "";
                lastJID = "";
                lastPIB = "";
                X509Certificate2 x509 = new X509Certificate2(AppDomain.CurrentDomain.BaseDirectory + "\\data\\pfx\\" + s.pfxName, s.pfxPassword);
                // Example: for subject "CN=X, OU=Shop 1, ..." the OU start is 6+3=9 and the next
                // comma is at 15, so Substring(9, 6) gives "Shop 1".
                string name = x509.Subject.Trim();
                string tag = "OU=";
                // If a tag is absent, IndexOf gives -1, so the start becomes tag length minus 1
                // and the Substring further down may throw. If the tag is the last part of the
                // subject there is no following comma, ouEnd is -1 and Substring throws.
                int ouStart = name.IndexOf(tag) + tag.Length;
                int ouEnd = name.IndexOf(',', ouStart);
                tag = "SERIALNUMBER=";
                int serialStart = name.IndexOf(tag) + tag.Length;
                int serialEnd = name.IndexOf(',', serialStart);
                tag = "O=";
                int oStart = name.IndexOf(tag) + tag.Length;
                int oEnd = name.IndexOf(',', oStart);
                lastNazivProdajnogMesta = name.Substring(ouStart, ouEnd - ouStart);
                // Removes double quotes and backslashes that the subject string may place around a
                // value. The JID value is not cleaned this way.
                lastNazivProdajnogMesta = CleanDerStrings(lastNazivProdajnogMesta);
                lastJID = name.Substring(serialStart, serialEnd - serialStart);
                lastNazivPoslovnogSubjekta = name.Substring(oStart, oEnd - oStart);
                lastNazivPoslovnogSubjekta = CleanDerStrings(lastNazivPoslovnogSubjekta);
                getTin(x509, out lastPIB);

                // The URL from the certificate becomes the default. A non-empty vsdcUrl in the
                // passed settings replaces it further down.
                getVSDCUrl(x509, out var certificateUrl);
                string configuredUrl = s.vsdcUrl;
                HttpClientHandler httpClientHandler = new HttpClientHandler();
                settings = s;
                settings.vsdcUrl = certificateUrl;
                httpClientHandler.ClientCertificates.Add(x509);
                httpClientHandler.ClientCertificateOptions = ClientCertificateOption.Manual;
                httpClientHandler.SslProtocols = SslProtocols.Tls12;
                // These ServicePointManager settings are process-wide, not limited to this client.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 |
                    SecurityProtocolType.Tls11 |
                    SecurityProtocolType.Tls |
                    SecurityProtocolType.Tls13;

                httpClientHandler.PreAuthenticate = true;
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.DefaultConnectionLimit = 9999;

                client?.Dispose();
                client = new HttpClient(httpClientHandler);
                if (configuredUrl != null && configuredUrl.Length > 0)
                {
                    settings.vsdcUrl = configuredUrl;
                }

                // Every request from this client carries the PAC header.
                client.DefaultRequestHeaders.Add("PAC", settings.PAC);
                configured = true;
                RestS.Ins.mainForm.UpdateVPFRConfiguredUI(true);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        public bool VSDC_Status(out string status_resp)
        {
            status_resp = "greska";
            if (client != null && configured)
            {
                try
                {
                    // A true result only means a response body was read. The HTTP status code is
                    // not checked.
                    HttpResponseMessage result = client.GetAsync(settings.vsdcUrl + "/status").GetAwaiter().GetResult();
                    status_resp = result.Content.ReadAsStringAsync().Result;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns the response body, "greska" when there is no client, or the exception message.
        /// Callers can tell these apart only by their content.
        /// </summary>
        public string VSDC_EnvironmentParams()
        {
            string response;
            if (client == null)
            {
                response = "greska";
            }
            else
            {
                try
                {
                    HttpResponseMessage result = client.GetAsync(settings.vsdcUrl + "/environment-parameters").GetAwaiter().GetResult();
                    response = result.Content.ReadAsStringAsync().Result;
                }
                catch (Exception ex)
                {
                    response = ex.Message;
                }
            }
            return response;
        }
           

        public bool VSDC_Invoices_POST(string posRequest, string headerRequestID, out string invoiceResponse)
        {
            bool result;
            invoiceResponse = "greska";
            if (client == null)
            {
                result = false;
            }
            else
            {
                invoiceResponse = "";
                try
                {
                    // RequestId is a default header shared by all requests on this client, so it
                    // is removed and re-added for each invoice. Both steps ignore their own
                    // exceptions.
                    client.DefaultRequestHeaders.Remove("RequestId");
                }
                catch (Exception)
                {
                }
                try
                {
                    client.DefaultRequestHeaders.Add("RequestId", headerRequestID);
                }
                catch (Exception)
                {
                }

                try
                {
                    StringContent content = new StringContent(posRequest, Encoding.UTF8, "application/json");
                    HttpResponseMessage httpResponse = client.PostAsync(settings.vsdcUrl + "/invoices", content).GetAwaiter().GetResult();

                    invoiceResponse = httpResponse.Content.ReadAsStringAsync().Result;

                    // Success is judged by the text "signature" appearing in the body. Otherwise,
                    // when a request ID was given, the invoice is looked up with GET under that
                    // ID, and the same lookup runs if the POST itself throws.
                    if (invoiceResponse.Contains("signature"))
                        result = true;
                    else if (headerRequestID.Length > 0)
                    {
                        invoiceResponse = VSDC_Invoices_GET(headerRequestID);
                        result = invoiceResponse.Contains("signature");
                    }
                    else result = false;
                }
                catch (Exception)
                {
                    if (headerRequestID.Length > 0)
                    {
                        invoiceResponse = VSDC_Invoices_GET(headerRequestID);
                        result = invoiceResponse.Contains("signature");
                    }
                    else result = false;
                }
            }


            return result;
        }


        /// <summary>
        /// The requestId is appended directly to the /invoices/ path. The return values follow the
        /// same pattern as VSDC_EnvironmentParams.
        /// </summary>
        public string VSDC_Invoices_GET(string requestId)
        {
            string response;
            if (client == null)
            {
                response = "greska";
            }
            else
            {
                
                try
                {
                    HttpResponseMessage result = client.GetAsync(settings.vsdcUrl + "/invoices/" + requestId).GetAwaiter().GetResult();
                    response = result.Content.ReadAsStringAsync().Result;
                }
                catch (Exception ex)
                {
                    response = ex.Message;
                }    
            }
            return response;
        }


        public bool VSDC_Attention()
        {
            bool result;
            if (client == null)
            {
                result = false;
            }
            else
            {
                try
                {
                    HttpResponseMessage httpResponse = client.GetAsync(settings.vsdcUrl + "/attention").GetAwaiter().GetResult();
                    // Only HTTP 200 counts as success. Any other status or an exception gives
                    // false.
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                result = false;
            }
            return result;
        }


        private void getVSDCUrl(X509Certificate2 x509, out string vsdcURL)
        {
            vsdcURL = "";
            X509ExtensionEnumerator enumerator = x509.Extensions.GetEnumerator();
            while (enumerator.MoveNext() && !vsdcURL.Contains("vsdc" ))
            {
                X509Extension current = enumerator.Current;
                vsdcURL = Encoding.UTF8.GetString(current.RawData);
                if (vsdcURL.Contains( "https://" ))
                {
                    vsdcURL = vsdcURL + "/api/v3/";
                }
            }
        }


        private void getTin(X509Certificate2 x509, out string tin)
        {
            string oidPrefix = "";
            tin = "";
            try
            {
                foreach (X509Extension extension in x509.Extensions)
                {
                    // Enhanced Key Usage, by OID: its friendly name varies with platform and locale.
                    if (!extension.Oid.Value.Equals("2.5.29.37"))
                    {
                        continue;
                    }

                    string[] oidParts = (extension as X509EnhancedKeyUsageExtension).EnhancedKeyUsages[0].Value.Split('.');

                    for(int i = 0; i < oidParts.Length - 4;i++)
                        oidPrefix += oidParts[i] + ".";

                    // A joined prefix shorter than seven characters makes Substring throw. The
                    // catch logs it and tin stays "".
                    oidPrefix = oidPrefix.Substring(0, 7);

                    foreach (X509Extension extension2 in x509.Extensions)
                    {
                        // The TIN is the UTF-8 text of the first extension whose OID has this
                        // prefix and ends in "6".
                        if (extension2.Oid.Value.StartsWith(oidPrefix) && extension2.Oid.Value.EndsWith("6"))
                        {
                            tin = Encoding.UTF8.GetString(extension2.RawData);
                            break;
                        }
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                LoggerS.LogError("Error reading TIN: " + ex.Message);
            }
        }


        private string CleanDerStrings(string str)
        {
            // Example: "\"Shop 1\" " becomes "Shop 1".
            return str.Replace("\"", String.Empty).Replace(@"\", String.Empty).Trim();
        }


        /// <summary>
        /// Checks only that the URL's host resolves through DNS, and makes no HTTP request.
        /// ThrowDnsErrors turns DNS error replies into exceptions, and an invalid URL also throws,
        /// so both cases return false.
        /// </summary>
        public bool IsVPFRAvailable(double ms = 1000)
        {
            if(configured && settings != null)
            {
                try
                {
                    if(dnsOptions == null)
                    {
                        dnsOptions = new DnsClient.LookupClientOptions();
                        dnsOptions.Timeout = TimeSpan.FromMilliseconds(ms);
                        dnsOptions.ThrowDnsErrors = true;
                    }

                    if (dns == null)
                        dns = new DnsClient.LookupClient(dnsOptions);

                    dns.GetHostEntry((new Uri(settings.vsdcUrl)).Host);
                    return true;
                }
                catch(Exception)
                {
                }
            }

            return false;
        }


    }
}
