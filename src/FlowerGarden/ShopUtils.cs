/*
 * Sends one purchase record to a shop server as a multipart form POST. The constructor stores the
 * action, which is appended to the server path, together with the settings, the product id and
 * whether credit was used. CreateServerRequest opens the request asynchronously. When the request
 * stream is ready, GetRequestStreamCallback writes the form fields, including the device
 * identifier passed through ServerUtils.XorData16 with a CRC of the user name, email and product
 * id. It then closes the stream and begins getting the response.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace FlowerGarden
{
    public class ShopUtils
    {
        public ShopUtils(string action, Settings settings, string productId,
                            bool boughtWithCredit)
        {
            m_action = action;
            m_settings = settings;
            m_productId = productId;
            m_boughtWithCredit = boughtWithCredit;
        }

        /// <summary>
        /// Exceptions while creating the request are reported to analytics; the body itself is
        /// written later, in GetRequestStreamCallback.
        /// </summary>
        public void CreateServerRequest()
        {
            string serverAddress = "http://shop-server.example/" + m_action;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serverAddress);

                request.Method = "POST";

                string boundary = "FG_PURCHASE_BOUNDARY_STRING";

                // The boundary named in the content type must match the delimiter lines written in
                // the body.
                string strContent = "multipart/form-data; boundary=" + boundary;
                request.ContentType = strContent;

                request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), request);
            }
            catch (Exception e)
            {
                AnalyticsUtils.Error("exception in ShopUtils.CreateServerRequest: " + e.Message,
                                     e.StackTrace, e.StackTrace);
            }
        }

        private void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;

            Stream postStream = request.EndGetRequestStream(asynchronousResult);

            string guid = DeviceParamsUtils.GetUniqueIdentifier();
            string version = VersionUtils.Get();

            // Concatenated in this order before the CRC, so changing the order or any field
            // changes the CRC.
            string preHash = m_settings.m_userName + m_settings.m_email + m_productId;

            byte[] preHashBuffer = Encoding.UTF8.GetBytes(preHash);

            ushort crc = ServerUtils.CRC16(preHashBuffer);

            byte[] guidBuffer = Encoding.UTF8.GetBytes(guid);

            // Sized by the identifier's character count, the same length passed to XorData16.
            byte[] xoredBuffer = new byte[guid.Length];

            ServerUtils.XorData16(xoredBuffer, guidBuffer, guid.Length, crc);

            byte[] boundaryBuffer = Encoding.UTF8.GetBytes("\r\n--FG_PURCHASE_BOUNDARY_STRING\r\n");

            // Each part is a delimiter line, then this header, a blank line and the value.
            string formatString = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";

            postStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
            string postData = string.Format(formatString, "email", m_settings.m_email);
            byte[] postDataBuffer = Encoding.UTF8.GetBytes(postData);
            postStream.Write(postDataBuffer, 0, postDataBuffer.Length);

            postStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
            postData = string.Format(formatString, "name", m_settings.m_userName);
            postDataBuffer = Encoding.UTF8.GetBytes(postData);
            postStream.Write(postDataBuffer, 0, postDataBuffer.Length);

            postStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
            postData = string.Format(formatString, "udid", guid);
            postDataBuffer = Encoding.UTF8.GetBytes(postData);
            postStream.Write(postDataBuffer, 0, postDataBuffer.Length);

            postStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
            postData = string.Format(formatString, "userid", guid);
            postDataBuffer = Encoding.UTF8.GetBytes(postData);
            postStream.Write(postDataBuffer, 0, postDataBuffer.Length);

            postStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
            postData = string.Format(formatString, "version", version);
            postDataBuffer = Encoding.UTF8.GetBytes(postData);
            postStream.Write(postDataBuffer, 0, postDataBuffer.Length);

            postStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
            string cracked = m_settings.m_cracked ? "1024" : "512";
            postData = string.Format(formatString, "size", cracked);
            postDataBuffer = Encoding.UTF8.GetBytes(postData);
            postStream.Write(postDataBuffer, 0, postDataBuffer.Length);

            postStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
            // The header part's text value is empty; its content is the raw bytes from XorData16,
            // written right after.
            string name = "header";
            string empty = string.Empty;
            postData = string.Format(formatString, name, empty);
            postDataBuffer = Encoding.UTF8.GetBytes(postData);
            postStream.Write(postDataBuffer, 0, postDataBuffer.Length);

            postStream.Write(xoredBuffer, 0, xoredBuffer.Length);

            postStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);

            postData = string.Format(formatString, "productid", m_productId);
            postDataBuffer = Encoding.UTF8.GetBytes(postData);
            postStream.Write(postDataBuffer, 0, postDataBuffer.Length);

            postStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
            string boughtWithCredit = m_boughtWithCredit ? "1" : "0";
            postData = string.Format(formatString, "withcredit", boughtWithCredit);
            postDataBuffer = Encoding.UTF8.GetBytes(postData);
            postStream.Write(postDataBuffer, 0, postDataBuffer.Length);

            // The closing delimiter, with its trailing "--", ends the multipart body.
            byte[] endBoundaryBuffer = Encoding.UTF8.GetBytes("\r\n--FG_PURCHASE_BOUNDARY_STRING--\r\n");
            postStream.Write(endBoundaryBuffer, 0, endBoundaryBuffer.Length);

            postStream.Close();

            // The body stream is closed before the response is requested.
            request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
        }

        private void GetResponseCallback(IAsyncResult asynchronousResult)
        {
        }

        #region Fields

        private const string boundary = "FG_PURCHASE_BOUNDARY_STRING";

        private string m_action;
        private Settings m_settings;
        private string m_productId;
        private bool m_boughtWithCredit;
        #endregion
    }
}
