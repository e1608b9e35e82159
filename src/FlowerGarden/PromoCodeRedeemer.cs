/*
 * Sends a promo code to the shop server and, on success, grants the product it returns. Redeem
 * starts an async POST. GetRequestStreamCallback writes a multipart form with the email, name,
 * device id, version, a masked device id and the code, then starts reading the response.
 * GetResponseCallback parses the reply and queues either GrantProduct or an error callback onto
 * the main thread via Main.ExecuteOnMainThread. The callbacks run on background threads and the
 * current code lives in instance fields, so each instance should handle one redemption at a time,
 * with SetDelegate called first.
 */
namespace FlowerGarden
{
using System;
using System.Net;
using System.IO;
using System.Text;
using UnityEngine;

public class PromoCodeRedeemer
{
	/// <summary>
	/// The callback writes the same boundary text as literals instead of using this constant, so
	/// the two must be kept identical.
	/// </summary>
	private const string boundary = "FG_CODE_BOUNDARY_STRING";
	
	public PromoCodeRedeemer(AppData appData)
    {
        m_appData = appData;
        m_productId = ProductId.Invalid;
	}
	
	public void SetDelegate(PromoCodeRedeemerDelegate callback)
    {
        m_delegate = callback;
    }

    public void Redeem(string promocode)
	{
        m_promoCode = promocode;
        
        // Reset so that no earlier product can be granted; GetResponseCallback only parses a reply
        // while this is Invalid.
        m_productId = ProductId.Invalid;
	
		string url = ServerUtils.ServerUrl("https://flowers.example/Shop/promocode.php");

		try
		{
			// Create a web request
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
			webRequest.Method = "POST";
			
			string contentType = "multipart/form-data; boundary=" + boundary;
			webRequest.ContentType = contentType;
			// Timeout in milliseconds, i.e. 20 seconds.
			webRequest.Timeout = 20000;
			
			// Begin async communications to get the request stream
			webRequest.BeginGetRequestStream( new AsyncCallback(GetRequestStreamCallback), webRequest );
		}
		catch(Exception e)
		{
			// Failures while creating the request are only logged; the delegate is not told.
			AnalyticsUtils.Error( "exception in PromoCodeRedeemer.Redeem: " + e.Message, e.StackTrace, e.StackTrace  );
		}
	}

	// Asynchronous method called when the request stream is ready to be filled
	private void GetRequestStreamCallback(IAsyncResult asynchronousResult)
  	{
    	HttpWebRequest request;

        Stream stream;
        
        try 
        {
            request = (HttpWebRequest)asynchronousResult.AsyncState;
            stream = request.EndGetRequestStream(asynchronousResult);
        }
        catch(Exception)
        {
            // Failing to get the request stream is reported to the delegate as the generic error.
            ConnectionDidFailWithError();
            return;
        }

		string udid = DeviceParamsUtils.GetUniqueIdentifier();
		string versionstr = VersionUtils.Get();

		// Checksum generation //
		string concString = m_appData.m_settings.m_userName + m_appData.m_settings.m_email + versionstr;
		concString += m_promoCode;
        
        byte[] concStringBytes = Encoding.UTF8.GetBytes(concString);
        
        ushort crc16               = ServerUtils.CRC16(concStringBytes);
        
        byte[] ftstring2            = Encoding.UTF8.GetBytes(udid);
        // Sized by the identifier's character count, which matches its UTF-8 byte count only for
        // single-byte characters.
        byte[] encrypted            = new byte[udid.Length];
        
		// Masks the device id bytes using the CRC16 of the concatenated fields; the result is sent
		// raw in the "header" part.
		ServerUtils.XorData16(encrypted, ftstring2, udid.Length, crc16);
            
		// Build Post
		byte[] boundarybytes        = Encoding.UTF8.GetBytes("\r\n--FG_CODE_BOUNDARY_STRING\r\n");
		string objectFormat		    = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
		
		stream.Write(boundarybytes, 0, boundarybytes.Length);
			string userEmail        = String.Format(objectFormat, "email", m_appData.m_settings.m_email);
			byte[] userEmailbytes   = Encoding.UTF8.GetBytes(userEmail);
			stream.Write(userEmailbytes, 0, userEmailbytes.Length);
		stream.Write(boundarybytes, 0, boundarybytes.Length);
			string userName         = String.Format(objectFormat, "name", m_appData.m_settings.m_userName);
			byte[] userNamebytes    = Encoding.UTF8.GetBytes(userName);
			stream.Write(userNamebytes, 0, userNamebytes.Length);
		stream.Write(boundarybytes, 0, boundarybytes.Length);
			string udidStr          = String.Format(objectFormat, "udid", udid);
			byte[] udidBytes        = Encoding.UTF8.GetBytes(udidStr);
			stream.Write(udidBytes, 0, udidBytes.Length);
		stream.Write(boundarybytes, 0, boundarybytes.Length);
			string versionStr       = String.Format(objectFormat, "version", versionstr);
			byte[] versionBytes     = Encoding.UTF8.GetBytes(versionStr);
			stream.Write(versionBytes, 0, versionBytes.Length);
		stream.Write(boundarybytes, 0, boundarybytes.Length);
			string headerStr        = String.Format(objectFormat, "header", "");
			byte[] headerBytes      = Encoding.UTF8.GetBytes(headerStr);
			stream.Write(headerBytes, 0, headerBytes.Length);
			// The masked bytes follow the header part's empty text value directly.
			stream.Write(encrypted, 0, encrypted.Length);
        stream.Write(boundarybytes, 0, boundarybytes.Length);
			string codeStr          = String.Format(objectFormat, "code", m_promoCode);
			byte[] codeBytes        = Encoding.UTF8.GetBytes(codeStr);
			stream.Write(codeBytes, 0, codeBytes.Length);
			
		// The delimiter with a trailing "--" closes the multipart body.
		string endStr               = "\r\n--FG_CODE_BOUNDARY_STRING--\r\n";
		byte[] endBytes             = Encoding.UTF8.GetBytes(endStr);
		stream.Write(endBytes, 0, endBytes.Length);

		// The body must be complete and closed before BeginGetResponse is called.
		stream.Close();

    	// Start the asynchronous request to get the response
		request.BeginGetResponse( GetResponseCallback, request);		
	}

	private void GetResponseCallback(IAsyncResult asynchronousResult)
	{
		string responseStr = string.Empty;
		
		try {
			HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;

			HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

			Stream streamResponse = response.GetResponseStream();
			
			StreamReader streamRead = new StreamReader(streamResponse);
			responseStr = streamRead.ReadToEnd();

			Debug.Log("server response: " + responseStr);

			// Close the stream object
			streamResponse.Close();
			streamRead.Close();

			// Release the HttpWebResponse
			response.Close();
		}
		catch(WebException we)
		{
			Debug.Log("exception: " + we.Message);
			ConnectionDidFailWithError();
			return;
		}

		try
		{
			if(m_productId == ProductId.Invalid) 
			{
			    /*
				 * Response to convert:
				fgok
				103 5
				OR
				fgfail			    	
				 * */

		        string[] arr1 = responseStr.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
				// Empty lines are dropped, so an empty reply makes arr1[0] throw and the catch
				// below reports the generic error.
				string type = arr1[0];

				if(type == "fgok")
				{
					m_productAmount = 0;
					
					// Splitting on spaces, CR and backslash turns "103 5\r" into product 103 and
					// amount 5.
					string[] arr2 = arr1[1].Split(new char[] { '\r', '\n', ' ', '\\' }, StringSplitOptions.RemoveEmptyEntries);

					m_productId = (ProductId)int.Parse( arr2[0] );
					m_productAmount = int.Parse( arr2[1] );
				}
				else if(type == "fgfail")
				{
					// The server's message line is used as a localization key; a missing second
					// line throws and ends in the generic error.
					string thestring = arr1[1];
					thestring = thestring.Replace( "\r", "" );

					CleanupConnection();
								
					string errstr = Loc.NSLocalizedString("Promo code failed", null);
					thestring = Loc.NSLocalizedString(thestring, null);
					// The delegate is always called through the main-thread queue, because this
					// runs on a response thread.
					Main.ExecuteOnMainThread.Enqueue(() => m_delegate.PromoCodeError(errstr, thestring));
					
					return;
				}
				else
				{
					GenericServerError();
				}
			}
		}
		catch(System.Exception)
		{
			GenericServerError();
		}

		if(m_productId == ProductId.Invalid)
		{
			GenericServerError();
			return;
		}
		
		// Granting changes app data and calls the delegate, so it is queued to the main thread.
		Main.ExecuteOnMainThread.Enqueue(() => GrantProduct());

	}

	void GrantProduct()
    {
		// The product id also serves as the index into the shop catalog.
		ShopProduct product = m_appData.m_shopCatalog.m_products[(int)m_productId];
		PurchaseUtils.SetPurchase(ref m_appData.m_gameState, ref m_appData.m_seeds, m_appData.m_garden, product.m_id, m_productAmount);
		
        PurchaseUtils.UpdateKeychain(m_appData.m_gameState.m_purchases);

        CleanupConnection();
		
		m_delegate.PromoCodeSuccessful((int)m_productId, m_productAmount);

	}

    void CleanupConnection()
    {
	
    }

    void GenericServerError()
    {
        CleanupConnection();
        // This error text is not passed through localization, unlike the fgfail path.
        Main.ExecuteOnMainThread.Enqueue(() => m_delegate.PromoCodeError("Promo code failed", "Please wait a few minutes and try again."));
	}

	void ConnectionDidFailWithError()
    {
        GenericServerError();
	}

	AppData m_appData;
	
	PromoCodeRedeemerDelegate m_delegate;
	
	string			m_promoCode;
	ProductId		m_productId;
	int				m_productAmount;
}


} //namespace FlowerGarden
