/*
 * Turns the current bouquet into a JPEG and hands it to the platform share chooser, and also holds
 * an email-composer path and two multipart POST paths to a bouquet server. SendBouquet stores the
 * bouquet, settings, parent controller and root view, and every later step reads these fields, so
 * it has to run first. PerformSendingBouquet then asks the parent for a texture, encodes it, saves
 * the file and passes that path to the share intent. The parent is then told RecordBouquetSent,
 * DisplayProgressView(false, true) and BouquetSent. The server paths run through asynchronous
 * HttpWebRequest callbacks, and their failures end in a UIAlertView whose dismissal reports
 * BouquetSent(Failed).
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using LanvaNor;
using StorageUtils;
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
    /// <summary>
    /// Derives from UIAlertViewDelegate because DisplayError passes this object as the alert's
    /// delegate, so dismissals come back to DidDismissWithButtonIndex.
    /// </summary>
    public class BouquetEmailSender : UIAlertViewDelegate
    {
        /// <summary>
        /// Sent in the Content-Type header and used to delimit every part of both POST bodies. A
        /// field value containing this text would split that part early.
        /// </summary>
        private const string boundary = "FG_BOUQUET_BOUNDARY_STRING";

        /// <summary>
        /// Set by SendBouquet and read later, including from the request-stream callback on another
        /// thread.
        /// </summary>
        private Bouquet m_bouquet;
        private Settings m_settings;
        private TagViewController m_parent;
        private UIViewController m_root;
        /// <summary>
        /// Set to true only when the upload reply fails the "OK: ... .jpg" check in
        /// GetResponseCallback.
        /// </summary>
        private bool m_sendError;

        public BouquetEmailSender()
        {
        }

        /// <summary>
        /// Each call overwrites all four fields, so a second call while a server callback is
        /// pending changes what that callback reads.
        /// </summary>
        public void SendBouquet(Bouquet bouquet, Settings settings, TagViewController parent, UIViewController root)
        {
            m_bouquet = bouquet;
            m_settings = settings;
            m_parent = parent;
            m_root = root;

            // The encode, save and share steps all run on the calling thread before SendBouquet
            // returns.
            PerformSendingBouquet(this, 0.1f);
        }

        private void PerformSendingBouquet(BouquetEmailSender sender, float afterDelay)
        {
            // The parent owns how the texture is drawn; this method only encodes it and then
            // disposes it.
            Texture2D bouquetTexture = m_parent.CreateBouquetTexture();
            UnityEngine.Texture2D bouquetImage = bouquetTexture.UnityTexture;

            // 80 is the JPEG quality.
            JPGEncoder encoder = new JPGEncoder(bouquetImage, 80f, true);
            byte[] jpeg = encoder.GetBytes();

            // The returned path is the only thing passed on to the share step.
            string localFilename = SerializationUtils.SaveBouquetImage(jpeg, ".jpg");
            // Disposed only after GetBytes, because the encoder reads from the Unity texture that
            // backs this one.
            bouquetTexture.Dispose();

            SendBouquetThroughShareIntent(localFilename);
        }

        private void SendBouquetThroughShareIntent(string localFilename)
        {
            // The localized text is a format string, and its {0} is replaced by the user's name on
            // the next line.
            string bouquetEmailSubject = Loc.NSLocalizedString("{0} has sent you flowers", "String to indicate someone has sent the user flowers.");
            bouquetEmailSubject = String.Format(bouquetEmailSubject, m_settings.m_userName);

            string bouquetEmailBody = Loc.NSLocalizedString("bouquet_email_tagline", null);
            // Appends a fixed link on its own line after the tagline.
            bouquetEmailBody += "\nhttp://www.bouquetshare.example/flowergarden";

            // The send is recorded and reported as Sent once the chooser is launched, so the
            // status means the chooser opened, not that a message went out.
            m_parent.RecordBouquetSent();
            m_parent.DisplayProgressView(false, true);

            string title = Loc.NSLocalizedString("Choose where to share your bouquet", null);
            AndroidShareIntent.ShareImage(title, bouquetEmailSubject, bouquetEmailBody, localFilename);

            m_parent.BouquetSent(BouquetSentStatus.Sent);
        }

        /// <summary>
        /// Builds a composer mail with the saved image attached. The user's own address goes into
        /// the To list, not a separate Bcc field.
        /// </summary>
        private void SendBouquetThroughMailUI(string localFilename)
        {
            string bouquetEmailSubject = Loc.NSLocalizedString("{0} has sent you flowers", "String to indicate someone has sent the user flowers.");
            bouquetEmailSubject = String.Format(bouquetEmailSubject, m_settings.m_userName);
            string toAddresses = m_bouquet.m_recipientEmail;

            string bcc = null;
            // The copy is added only when the bcc setting is on and the user's email is non-empty.
            // For example, recipient R and own address S give "R,S".
            if (m_settings.m_bcc && !String.IsNullOrEmpty(m_settings.m_email))
            {
                bcc = m_settings.m_email;
                toAddresses += "," + bcc;
            }

            string bouquetEmailBody = Loc.NSLocalizedString("bouquet_email_tagline", null);
            // Loads the body template from Content/EmailBodyBouquet and swaps its __tagline__
            // placeholder for the localized tagline. If the asset is missing, the body is the
            // tagline alone.
            string bodyTextResource = Path.Combine("Content", "EmailBodyBouquet");
            UnityEngine.TextAsset bodyText = (UnityEngine.TextAsset)UnityEngine.Resources.Load(bodyTextResource, typeof(UnityEngine.TextAsset));
			string body = bodyText != null ? bodyText.text.Replace("__tagline__", bouquetEmailBody) : bouquetEmailBody;

            m_parent.RecordBouquetSent();
            m_parent.DisplayProgressView(false, true);

            EtceteraAndroid.showEmailComposer(toAddresses, bouquetEmailSubject, body, true, localFilename);

            m_parent.BouquetSent(BouquetSentStatus.Sent);
        }

        /// <summary>
        /// Starts the info POST. The body is written later in GetInfoRequestStreamCallback, so this
        /// catch only covers errors raised while creating or starting the request, not errors
        /// inside the callbacks.
        /// </summary>
        private void SendBouquetInfoToServer()
        {
            string relativeURL = "emailbouquet.php";
            string url = "http://flowers.bouquetshare.example/" + relativeURL;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";

                string contentType = "multipart/form-data; boundary=" + boundary;
                request.ContentType = contentType;

                request.BeginGetRequestStream(new AsyncCallback(GetInfoRequestStreamCallback), request);
            }
            catch (Exception ex)
            {
                AnalyticsUtils.Error("exception in BouquetEmailSender.SendBouquetInfoToServer: " + ex.Message, ex.StackTrace, ex.StackTrace);
            }
        }

        /// <summary>
        /// Writes the multipart body in a fixed order: mail_from, mail_from_name, mail_to, udid, an
        /// optional bcc part, version, size, then a header part whose value is raw XOR-ed bytes,
        /// and finally the closing delimiter.
        /// </summary>
        private void GetInfoRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;

            Stream postStream = request.EndGetRequestStream(asynchronousResult);

            string udid = DeviceParamsUtils.GetUniqueIdentifier();
            string version = VersionUtils.Get();
            string recipientEmail = m_bouquet.m_recipientEmail;
            // The CRC16 is computed over the UTF-8 bytes of user name, own email and recipient
            // email joined with no separator. It becomes the key for XorData16.
            string data = m_settings.m_userName + m_settings.m_email + recipientEmail;
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            ushort crc = ServerUtils.CRC16(dataBytes);

            byte[] udidBytes = Encoding.UTF8.GetBytes(udid);
            // The buffer and the count use the identifier's character length, so they match
            // udidBytes only when its UTF-8 byte count equals its character count, as with ASCII.
            byte[] encryptedUDID = new byte[udid.Length];
            ServerUtils.XorData16(encryptedUDID, udidBytes, udid.Length, crc);

            // Each delimiter starts with CRLF, which also ends the previous part's value. No part
            // writes a trailing newline of its own.
            byte[] multipartPrefix = Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            // Each part is a Content-Disposition line, a blank line, then the value.
            string multipartTextHeaderFormat = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";

            postStream.Write(multipartPrefix, 0, multipartPrefix.Length);

            string mail_from = String.Format(multipartTextHeaderFormat, "mail_from", m_settings.m_email);
            byte[] mail_fromData = Encoding.UTF8.GetBytes(mail_from);
            postStream.Write(mail_fromData, 0, mail_fromData.Length);

            postStream.Write(multipartPrefix, 0, multipartPrefix.Length);

            string mail_from_name = String.Format(multipartTextHeaderFormat, "mail_from_name", m_settings.m_userName);
            byte[] mail_fromNameData = Encoding.UTF8.GetBytes(mail_from_name);
            postStream.Write(mail_fromNameData, 0, mail_fromNameData.Length);

            postStream.Write(multipartPrefix, 0, multipartPrefix.Length);

            string mail_to = String.Format(multipartTextHeaderFormat, "mail_to", recipientEmail);
            byte[] mail_toData = Encoding.UTF8.GetBytes(mail_to);
            postStream.Write(mail_toData, 0, mail_toData.Length);

            postStream.Write(multipartPrefix, 0, multipartPrefix.Length);

            string udidHeader = String.Format(multipartTextHeaderFormat, "udid", udid);
            byte[] udidHeaderData = Encoding.UTF8.GetBytes(udidHeader);
            postStream.Write(udidHeaderData, 0, udidHeaderData.Length);

            // This path sends bcc=1 whenever the flag is set, without the non-empty email check
            // used in the composer path.
            if (m_settings.m_bcc)
            {
                postStream.Write(multipartPrefix, 0, multipartPrefix.Length);

                string bccHeader = String.Format(multipartTextHeaderFormat, "bcc", "1");
                byte[] bccHeaderData = Encoding.UTF8.GetBytes(bccHeader);
                postStream.Write(bccHeaderData, 0, bccHeaderData.Length);
            }

            postStream.Write(multipartPrefix, 0, multipartPrefix.Length);

            string versionHeader = String.Format(multipartTextHeaderFormat, "version", version);
            byte[] versionHeaderData = Encoding.UTF8.GetBytes(versionHeader);
            postStream.Write(versionHeaderData, 0, versionHeaderData.Length);

            postStream.Write(multipartPrefix, 0, multipartPrefix.Length);

            // The size field is "1024" when m_cracked is set and "512" otherwise.
            string screenSize = m_settings.m_cracked ? "1024" : "512";

            string sizeHeader = String.Format(multipartTextHeaderFormat, "size", screenSize);
            byte[] sizeHeaderData = Encoding.UTF8.GetBytes(sizeHeader);
            postStream.Write(sizeHeaderData, 0, sizeHeaderData.Length);

            postStream.Write(multipartPrefix, 0, multipartPrefix.Length);
            // The header part's text value is empty, so the raw bytes written next become its
            // whole value.
            string headerHeader = String.Format(multipartTextHeaderFormat, "header", String.Empty);
            byte[] headerHeaderData = Encoding.UTF8.GetBytes(headerHeader);

            postStream.Write(headerHeaderData, 0, headerHeaderData.Length);
            postStream.Write(encryptedUDID, 0, encryptedUDID.Length);

            // The final delimiter ends with "--", which closes the multipart body.
            byte[] multipartSuffix = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--" + "\r\n");
            postStream.Write(multipartSuffix, 0, multipartSuffix.Length);

            // The body must be complete and the stream closed before the response is requested.
            postStream.Close();

            request.BeginGetResponse(new AsyncCallback(GetInfoResponseCallback), request);
        }

        private void GetInfoResponseCallback(IAsyncResult asynchronousResult)
        {
        }

        /// <summary>
        /// Same request setup as the info POST, but with GetRequestStreamCallback as the stream
        /// callback.
        /// </summary>
        private void SendBouquetToServer()
        {
            string relativeURL = "upload.php";
            string url = "http://flowers.bouquetshare.example/" + relativeURL;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";

                string contentType = "multipart/form-data; boundary=" + boundary;
                request.ContentType = contentType;

                request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), request);
            }
            catch (Exception ex)
            {
                AnalyticsUtils.Error("exception in BouquetEmailSender.SendBouquetToServer: " + ex.Message, ex.StackTrace, ex.StackTrace);
            }
        }

        private void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
        }

        /// <summary>
        /// Reads the whole reply as text. A WebException leads to the connection-failure alert;
        /// other exceptions are not caught here.
        /// </summary>
        private void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            string bouquetURL = String.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);
                Stream streamResponse = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(streamResponse);
                bouquetURL = streamReader.ReadToEnd();

                streamResponse.Close();
                streamReader.Close();
                response.Close();
            }
            catch (WebException)
            {
                ConnectionDidFailWithError();
                return;
            }

            // The reply is accepted only if it starts with "OK: " and ends with ".jpg", so an
            // empty reply is rejected. Substring(4) drops the four-character prefix, turning "OK:
            // a.jpg" into "a.jpg".
            if (!bouquetURL.StartsWith("OK: ") || !bouquetURL.EndsWith(".jpg"))
            {
                m_sendError = true;
                string title = Loc.NSLocalizedString("Couldn't send the bouquet", null);
                string message = Loc.NSLocalizedString("Please check that the email address is valid and try again in a few minutes.", null);
                DisplayError(title, message);
            }
            else
            {
                string imageURL = bouquetURL.Substring(4);

                SendBouquetThroughMailUI0(imageURL);
            }
        }

        /// <summary>
        /// Same alert title as the reply failure, but with a connection message.
        /// </summary>
        private void ConnectionDidFailWithError()
        {
            string title = Loc.NSLocalizedString("Couldn't send the bouquet", null);
            string message = Loc.NSLocalizedString("Please check the internet connection and try again.", null);
            DisplayError(title, message);
        }

        /// <summary>
        /// The alert has only an OK button and uses this object as its delegate. The progress view
        /// call runs right after Show, without waiting for dismissal.
        /// </summary>
        private void DisplayError(string title, string message)
        {
            string okText = Loc.NSLocalizedString("OK", "OK");
            UIAlertView alert = new UIAlertView(title, message, this, okText, null);
            alert.Show();
            m_parent.DisplayProgressView(false, true);
        }

        /// <summary>
        /// Any dismissal of an alert from DisplayError reports Failed to the parent.
        /// </summary>
        public void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex)
        {
            m_parent.BouquetSent(BouquetSentStatus.Failed);
        }

        private void SendBouquetThroughMailUI0(string imageURL)
        {
        }
    }
}
