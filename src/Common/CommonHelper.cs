/*
 * Static helpers for the agent: HTTP requests with retry, error reporting to the configured
 * server, registry access routed through the local NMService client, AES string encryption, and
 * running work on a WinForms UI thread. SetErrorMessage logs locally, reads identifiers through
 * GetRegistry and posts them with RequestWebPage, so a report needs both the web server and the
 * service connection from GlobalParam.shared. The registry helpers always target the LocalMachine
 * hive under GlobalParam.shared.registry_key. Encrypt2 and Decrypt2 use identical cipher settings,
 * so text round-trips only when both are given the same key.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Web;
using NLog;
using SAMQ2.Agent.NMService;

namespace SAMQ2.Agent.Common
{
    public class CommonHelper
    {
        /// <summary>
        /// Reports an error both to the NLog log and to the server, and swallows every exception so
        /// reporting never throws to the caller. It goes through RequestWebPage with the default
        /// retries, so a call can block for several seconds when the server is unreachable.
        /// </summary>
        public static void SetErrorMessage(string StackTrace, string Message)
        {
            try
            {
                LogManager.GetCurrentClassLogger().Error(StackTrace);
                LogManager.GetCurrentClassLogger().Error(Message);
                var param = new Dictionary<string, object>
                {
                    { "url", ConfigurationManager.AppSettings["server_url"] + "/handler.aspx?cmd=SetErrorMessage" }                    
                };
                var postData = "module=SAMQ2.Agent";
                // GetRegistry yields an empty string when the local service is unavailable, so the
                // report is still sent with blank identifier fields.
                postData += "&company_no=" + GetRegistry("company_no");
                postData += "&user_no=" + GetRegistry("user_no");
                postData += "&computer_no=" + GetRegistry("computer_no");
                // The stack trace and message are each URL-encoded twice before being appended to
                // the form body.
                postData += "&StackTrace=" + HttpUtility.UrlEncode(HttpUtility.UrlEncode(StackTrace));
                postData += "&Message=" + HttpUtility.UrlEncode(HttpUtility.UrlEncode(Message));
                param.Add("postData", postData);

                RequestWebPage(param);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Uses 5 retries, so a request that keeps raising WebException is tried 6 times in total,
        /// one second apart.
        /// </summary>
        public static string RequestWebPage(Dictionary<string, object> param)
        {
            return RequestWebPage(param, 5);
        }
        /// <summary>
        /// Sends the request described by param and returns the body text. Keys other than 'url'
        /// are optional overrides. The result is an empty string for an empty URL, for a success
        /// status other than 200, or for a failure that is not a WebException.
        /// </summary>
        public static string RequestWebPage(Dictionary<string, object> param, int try_count)
        {
            // 'url' must be present: a missing key or a null value throws here, outside the try,
            // straight to the caller.
            if (string.IsNullOrEmpty(param["url"].ToString())) { return string.Empty; }
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(param["url"].ToString());
                request.KeepAlive = false;

                // Without an 'Accept' entry, a fixed long string is sent as the Accept header.
                if (param.ContainsKey("Accept")) { request.Accept = param["Accept"].ToString(); }
                else { request.Accept = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1) ; .NET CLR 2.0.50727; .NET CLR 3.0.04506.590; .NET CLR 3.5.20706; .NET CLR 3.0.04506.648; .NET CLR 3.5.21022; .NET CLR 3.0.4506.2152; .NET CLR 3.5.30729)"; }
                if (param.ContainsKey("UserAgent")) { request.UserAgent = param["UserAgent"].ToString(); }
                if (param.ContainsKey("ContentType")) { request.ContentType = param["ContentType"].ToString(); }
                else { request.ContentType = "application/x-www-form-urlencoded"; }
                if (param.ContainsKey("Referer")) { request.Referer = param["Referer"].ToString(); }
                // ProtocolVersion, CookieContainer and WebProxy are cast with 'as', so a value of
                // another type becomes null. For WebProxy this makes the property set throw, which
                // ends in the general catch with an empty result.
                if (param.ContainsKey("ProtocolVersion")) { request.ProtocolVersion = param["ProtocolVersion"] as Version; }
                if (param.ContainsKey("CookieContainer")) { request.CookieContainer = param["CookieContainer"] as CookieContainer; }
                // BypassProxyOnLocal is forced off, so even local addresses go through the
                // supplied proxy.
                if (param.ContainsKey("WebProxy")) { var proxy = param["WebProxy"] as WebProxy; proxy.BypassProxyOnLocal = false; request.Proxy = proxy; }
                
                if (param.ContainsKey("Headers"))
                {
                    // Each entry must be one 'Name: value' string, as WebHeaderCollection.Add
                    // expects. A malformed or restricted header throws and ends in the general
                    // catch.
                    foreach (string header in param["Headers"] as List<string>)
                    {
                        request.Headers.Add(header);
                    }
                }

                // Without 'postData' the request is always GET and any 'Method' entry is ignored.
                // With it, the body is sent as UTF-8 using 'Method', or POST by default.
                if (!param.ContainsKey("postData"))
                {
                    request.Method = "GET";
                }
                else
                {
                    if (param.ContainsKey("Method")) { request.Method = param["Method"].ToString(); }
                    else { request.Method = "POST"; }
                    
                    byte[] postdatabytes = Encoding.UTF8.GetBytes(param["postData"].ToString());
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(postdatabytes, 0, postdatabytes.Length);
                        requestStream.Close();
                    }                    
                }

                // GetResponse throws WebException for error status codes, so those take the retry
                // path below rather than reaching the status check.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Encoding precedence is UTF-8 by default, then the response charset, then an
                    // explicit 'Encoding' entry, which wins. For example, a response charset of
                    // 'utf8' is looked up as 'utf-8'. An unknown name throws and is handled by the
                    // general catch, without a retry.
                    Encoding encoding = Encoding.GetEncoding("utf-8");
                    if (response.CharacterSet != null && !string.IsNullOrEmpty(response.CharacterSet.Trim()))
                    {
                        string character = response.CharacterSet;
                        if (character.ToLower() == "utf8") { character = "utf-8"; }
                        encoding = Encoding.GetEncoding(character);
                    }
                    if (param.ContainsKey("Encoding")) { encoding = Encoding.GetEncoding(param["Encoding"].ToString()); }

                    using (Stream receiveStream = response.GetResponseStream())
                    {
                        // Only a Content-Encoding of exactly 'gzip' is decompressed; any other
                        // body is read as it arrives.
                        if (response.ContentEncoding == "gzip")
                        {
                            using (GZipStream gzip = new GZipStream(receiveStream, CompressionMode.Decompress))
                            {
                                using (StreamReader sr = new StreamReader(gzip, encoding))
                                {
                                    string reads = sr.ReadToEnd();
                                    request.Abort();
                                    receiveStream.Close();
                                    sr.Close();

                                    return reads;
                                }
                            }
                        }
                        else
                        {
                            using (StreamReader sr = new StreamReader(receiveStream, encoding))
                            {
                                string reads = sr.ReadToEnd();
                                request.Abort();
                                receiveStream.Close();
                                sr.Close();

                                return reads;
                            }
                        }
                    }
                }

            }
            catch (WebException e)
            {
                // Each retry closes the failed response to release its connection, waits one
                // second and recurses with one fewer try. Trace with try_count 1: the first
                // failure recurses with 0, and the second failure logs and goes to the error-body
                // branch.
                if (try_count > 0)
                {
                    e.Response?.Close();
                    Thread.Sleep(1000);
                    return RequestWebPage(param, try_count -= 1);
                }
                else
                {
                    LogManager.GetCurrentClassLogger().Error("RequestWebPage : " + e.Message);
                    // After the last attempt, the error response body, when there is one, is
                    // returned as the result.
                    if (e != null && e.Response != null)
                    {
                        using (StreamReader errorResponse = new StreamReader(e.Response.GetResponseStream()))
                        {
                            return errorResponse.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception e)
            {                
                // Other failures, such as a bad charset name or header, are logged once and not
                // retried.
                LogManager.GetCurrentClassLogger().Error("RequestWebPage : " + e.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads a value from the agent's key in LocalMachine through the local service. A null
        /// service or any exception gives an empty string. Each read of GlobalParam.shared.service
        /// reruns its liveness check, so the null test and the call use separate accesses.
        /// </summary>
        public static string GetRegistry(string value)
        {
            try
            {
                if (GlobalParam.shared.service == null) return string.Empty;
                return GlobalParam.shared.service.GetRegistry("LocalMachine", GlobalParam.shared.registry_key, value);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }        

        /// <summary>
        /// Writes the value as a String kind through the service. It returns false when no service
        /// is available, while exceptions from the service call itself propagate to the caller.
        /// </summary>
        public static bool SetRegistry(string value, string data)
        {
            if (GlobalParam.shared.service == null) return false;
            return GlobalParam.shared.service.SetRegistry("LocalMachine", GlobalParam.shared.registry_key, value, data, "String");
        }

        /// <summary>
        /// As with SetRegistry, false means no service could be reached, and exceptions from the
        /// service call are not caught here.
        /// </summary>
        public static bool DeleteRegistry(string value)
        {
            if (GlobalParam.shared.service == null) return false;
            return GlobalParam.shared.service.DeleteRegistry("LocalMachine", GlobalParam.shared.registry_key, value);            
        }              

        /// <summary>
        /// Encrypts the UTF-8 text with AES in CBC mode with PKCS7 padding and a fixed IV, and
        /// returns Base64. The key's UTF-8 bytes must be 16, 24 or 32 long; for example, a
        /// 32-character ASCII key gives 256 bits. Any other length throws, and the method returns
        /// null.
        /// </summary>
        public static string Encrypt2(string Input, string key)
        {
            try
            {
                RijndaelManaged aes = new RijndaelManaged();
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = new byte[16];

                var encrypt = aes.CreateEncryptor(aes.Key, aes.IV);
                byte[] encryptedBytes = null;
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encrypt, CryptoStreamMode.Write))
                    {
                        byte[] inputBytes = Encoding.UTF8.GetBytes(Input);
                        cs.Write(inputBytes, 0, inputBytes.Length);
                    }

                    // ToArray is read after the CryptoStream is disposed, because disposing writes
                    // the final padded block; ToArray still works on the closed MemoryStream.
                    encryptedBytes = ms.ToArray();
                }

                return Convert.ToBase64String(encryptedBytes);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reverses Encrypt2 with the same settings and fixed IV. Invalid Base64, an invalid key
        /// length or a padding failure on the final block all make it return null.
        /// </summary>
        public static string Decrypt2(string textToDecrypt, string key)
        {
            try
            {
                RijndaelManaged aes = new RijndaelManaged();
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = new byte[16];

                var decrypt = aes.CreateDecryptor();
                byte[] decryptedBytes = null;
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, decrypt, CryptoStreamMode.Write))
                    {
                        byte[] inputBytes = Convert.FromBase64String(textToDecrypt);
                        cs.Write(inputBytes, 0, inputBytes.Length);
                    }

                    decryptedBytes = ms.ToArray();
                }

                return Encoding.UTF8.GetString(decryptedBytes);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Runs func on the control's UI thread. From another thread the work is marshalled with
        /// Control.Invoke and the caller blocks until it finishes; on the UI thread it runs
        /// directly.
        /// </summary>
        public static void Invoke(Control control, Action func)
        {
            if(control.InvokeRequired)
            {
                control.Invoke(new MethodInvoker(() =>
                {
                    func();
                }));
            }
            else
            {
                func();
            }
        }
    }
}
