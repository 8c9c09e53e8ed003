/*
 * Runs a key handshake with the metrics server, then encrypts outgoing queries and decrypts
 * replies without the caller seeing it. ExchangeKeys sends a new RSA public key. The server
 * answers with a session id, its own RSA public key, and its half of a TripleDES IV and key,
 * encrypted to our key. BeginExchange sends our own half, encrypted to the server key, and XORs
 * both halves into tdesIV and tdesKey. When the server acknowledges, FinishExchange hooks
 * PreProcessQuery and PostProcessQuery into DataExchange, so Encrypt and Decrypt only run once the
 * shared key and IV are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using MiniJSON;

internal class MetricsCrypto
{
	/// <summary>
	/// Carries the handshake requests, and later receives the query hooks; the constructor also
	/// stores this instance in its crypto field.
	/// </summary>
	private DataExchange		dataEx;
	/// <summary>
	/// Server-assigned session id from "SID", sent as "sid" with the second handshake step and with
	/// every encrypted query.
	/// </summary>
	private long				sessionId;
	/// <summary>
	/// Shared IV, the XOR of both sides' IVs; null until BeginExchange runs.
	/// </summary>
	private byte[]				tdesIV;
	/// <summary>
	/// Shared TripleDES key, built the same way as tdesIV.
	/// </summary>
	private byte[]				tdesKey;
	
	
	/// <summary>
	/// Sets no key material, so traffic stays plain until FinishExchange installs the hooks.
	/// </summary>
	public MetricsCrypto ( DataExchange dataEx )
	{
		this.dataEx = dataEx;
		dataEx.crypto = this;
		
		// Clear out the DES instance
		var tdes = new DESCryptoServiceProvider();
		tdes.Clear();
	}
	
	
	/// <summary>
	/// Step one: the 384-bit RSA pair lives only in the closure, so BeginExchange can decrypt the
	/// server's reply with the private half. The "crypto" key marks handshake traffic, and
	/// PreProcessQuery passes any query that has it through unencrypted, so a repeated handshake is
	/// sent plain.
	/// </summary>
	public void ExchangeKeys(Action callback, Action<string> errorCallback)
	{
		// exchanging keys
		RSACryptoServiceProvider rsaCrypto = new RSACryptoServiceProvider(384);
		
		var data = new Dictionary<string, string>();
		data.Add("crypto", 1.ToString());
		data.Add("crypto_action", "pub");
		data.Add("key", EncodeRSAKey(rsaCrypto));
		
		dataEx.SendData<Dictionary<string, object>>(data, response => BeginExchange(response, callback, errorCallback, rsaCrypto), errorCallback);
	}
	
	
	/// <summary>
	/// Layout is one length byte, then the exponent, then the modulus with no length prefix, so a
	/// reader takes the remaining bytes as the modulus; for example, exponent 01 00 01 and a
	/// 48-byte modulus give 1+3+48 = 52 bytes before Base64.
	/// </summary>
	private string EncodeRSAKey(RSA rsaCrypto)
	{
		var rsaParam = rsaCrypto.ExportParameters(false);
		var ms = new MemoryStream();
		var bw = new BinaryWriter(ms);
		bw.Write((byte)rsaParam.Exponent.Length);
		bw.Write(rsaParam.Exponent);
		bw.Write(rsaParam.Modulus);
		bw.Flush();
		ms.Flush();
		return Convert.ToBase64String(ms.ToArray());
	}
	
	
	/// <summary>
	/// Step two of the handshake, run on the server's answer to the "pub" request.
	/// </summary>
	private void BeginExchange(Dictionary<string, object> response, Action callback, Action<string> errorCallback, RSA rsaCrypto)
	{
		if(!response.ContainsKey("SID"))
		{
			if(errorCallback != null) errorCallback("Missing SID");
			return;
		}
		
		// Throws if SID is not a numeric string; that exception does not go through errorCallback.
		sessionId = long.Parse((string)response["SID"]);
		byte[] pke;
		byte[] pkn;
		byte[] sym;
		RSA otherRSA = CreateOtherRSA(response, errorCallback, out pke, out pkn, out sym);
		
		if(otherRSA == null)
		{
			if(errorCallback != null) errorCallback("Invalid crypto data");
			return;
		}
		
		// Generate fresh TripleDES settings
		var tdes			= new TripleDESCryptoServiceProvider();
		// Zero-padded to the server modulus length, so EncryptValue gets exactly one modulus-sized
		// block.
		byte[] encoded_3des	= Encode3DES(tdes, pkn.Length);
		
		byte[] otherIV;
		byte[] otherKey;
		// The server's half of the IV and key, recovered with our private RSA key.
		ExtractEncrypted3DES(rsaCrypto, sym, out otherIV, out otherKey);
		
		// Each byte of the shared value is local XOR server. Lengths follow the local values: by
		// default 8 bytes for the IV and 24 for the key. The server halves must be at least that
		// long.
		tdesIV = XORBytes(tdes.IV, otherIV);
		tdesKey = XORBytes(tdes.Key, otherKey);
		
		
		// RSA encrypt with PHP's public key, send to server
		var encrypted_3des = otherRSA.EncryptValue(encoded_3des);
		
		// "sid" ties this second request to the session created in step one.
		var data = new Dictionary<string, string>();
		data.Add("crypto", 1.ToString());
		data.Add("crypto_action", "sym");
		data.Add("key", Convert.ToBase64String(encrypted_3des));
		data.Add("sid", sessionId.ToString());
		
		// The shared key is already set here, but the hooks are only installed once the server
		// replies; the reply's content is ignored.
		dataEx.SendData<object>(data, response2 => FinishExchange(callback), errorCallback);
		
		// Now start encrypting data exchanges!
	}
	
	
	
	/// <summary>
	/// Reverses the Encode3DES layout: byte 0 is the IV length and byte 1 the key length, then the
	/// IV and key follow back to back. With lengths 8 and 24, the IV is bytes 2–9 and the key bytes
	/// 10–33; trailing padding is ignored.
	/// </summary>
	private void ExtractEncrypted3DES(RSA rsaCrypto, byte[] sym, out byte[] otherIV, out byte[] otherKey)
	{
		byte[] decrypted = rsaCrypto.DecryptValue(sym);
		byte ivLen = decrypted[0];
		byte keyLen = decrypted[1];
		
		otherIV = new byte[ivLen];
		otherKey = new byte[keyLen];
		
		Array.Copy(decrypted, 2, otherIV, 0, ivLen);
		Array.Copy(decrypted, 2 + ivLen, otherKey, 0, keyLen);
	}
	
	
	/// <summary>
	/// Layout is [ivLen][keyLen][IV][Key], then zeros up to rsaLength; for example 2+8+24 = 34
	/// bytes padded to 48 for a 384-bit server key. Array.Copy throws if the data is longer than
	/// rsaLength.
	/// </summary>
	private byte[] Encode3DES(TripleDES tdes, int rsaLength)
	{
		var ms = new MemoryStream();
		var bw = new BinaryWriter(ms);
		bw.Write((byte)tdes.IV.Length);
		bw.Write((byte)tdes.Key.Length);
		bw.Write(tdes.IV);
		bw.Write(tdes.Key);
		bw.Flush();
		ms.Flush();
		byte[] tdesData = ms.ToArray();
		byte[] paddedTdesData = new byte[rsaLength];
		Array.Copy(tdesData, paddedTdesData, tdesData.Length);
		return paddedTdesData;
	}
	
	/// <summary>
	/// Returns null when GetKeyComponentsFromResponse fails, and BeginExchange reports that as
	/// "Invalid crypto data".
	/// </summary>
	private RSA CreateOtherRSA(Dictionary<string, object> response, Action<string> errorCallback, out byte[] pke, out byte[] pkn, out byte[] sym)
	{
		if(!GetKeyComponentsFromResponse(response, errorCallback, out pke, out pkn, out sym))
			return null;
		
		var otherRSA = new RSACryptoServiceProvider();
		var rsaParam = new RSAParameters();
		rsaParam.Exponent = pke;
		rsaParam.Modulus = pkn;
		otherRSA.ImportParameters(rsaParam);
		return otherRSA;
	}
	
	private bool GetKeyComponentsFromResponse(Dictionary<string, object> response, Action<string> errorCallback, out byte[] pke, out byte[] pkn, out byte[] sym)
	{
		pke = null;
		pkn = null;
		sym = null;
		{
			// A missing key or a non-string value throws here; only empty strings and bad Base64
			// return false.
			var pkeString = (string)response["PKE"];
			var pknString = (string)response["PKN"];
			var symString = (string)response["SYM"];
			
			if(string.IsNullOrEmpty(pkeString) || string.IsNullOrEmpty(pknString) || string.IsNullOrEmpty(symString))
				return false;
			
			try
			{
				pke = Convert.FromBase64String(pkeString);
				pkn = Convert.FromBase64String(pknString);
				sym = Convert.FromBase64String(symString);
			}
			catch(FormatException)
			{
				return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// The hooks go in only after the server has accepted the "sym" step.
	/// </summary>
	private void FinishExchange(Action callback)
	{
		dataEx.PreProcessQuery += PreProcessQuery;
		dataEx.PostProcessQuery += PostProcessQuery;
		if(callback != null) callback();
	}
	
	
	
	/// <summary>
	/// Whole blocks go through TransformBlock, and the remainder (possibly empty) goes to
	/// TransformFinalBlock, which adds PKCS7 padding. For example, 20 bytes with 8-byte blocks
	/// become two blocks, then 4 bytes padded to 8, giving 24 bytes. Every call restarts from the
	/// same key and IV.
	/// </summary>
	private byte[] Encrypt ( byte[] plainData )
	{
		var tdes			= new TripleDESCryptoServiceProvider();
		tdes.Padding		= PaddingMode.PKCS7;
		var encryptor		= tdes.CreateEncryptor ( tdesKey, tdesIV );
		
		var resultStream	= new MemoryStream();
		var resultWriter	= new BinaryWriter ( resultStream );
		
		int plainPos		= 0;
		int plainLen		= plainData.Length;
		int blockSize		= encryptor.InputBlockSize;
		// Holds one block of output at a time, far below its 1024-byte size.
		var tempBuffer		= new byte [ 1024 ];
		
		while ( plainLen - plainPos >= blockSize )
		{
			int tempLength	= encryptor.TransformBlock ( plainData, plainPos, blockSize, tempBuffer, 0 );
			resultWriter.Write ( tempBuffer, 0, tempLength );
			plainPos		+= tempLength;
		}
		
		byte[] finalBlock	= encryptor.TransformFinalBlock ( plainData, plainPos, plainLen - plainPos );
		resultWriter.Write ( finalBlock );
		
		resultWriter.Flush();
		resultStream.Flush();
		
		return resultStream.ToArray();
	}
	
	/// <summary>
	/// Mirrors Encrypt with the same key and IV; the final block strips the PKCS7 padding.
	/// </summary>
	private byte[] Decrypt ( byte[] crypted )
	{
		var tdes			= new TripleDESCryptoServiceProvider();
		tdes.Padding		= PaddingMode.PKCS7;
		var decryptor		= tdes.CreateDecryptor ( tdesKey, tdesIV );
		
		var resultStream	= new MemoryStream();
		var resultWriter	= new BinaryWriter ( resultStream );
		
		int cryptPos		= 0;
		int cryptLen		= crypted.Length;
		int blockSize		= decryptor.InputBlockSize;
		var tempBuffer		= new byte [ 1024 ];
		
		while ( cryptLen - cryptPos >= blockSize )
		{
			int tempLength	= decryptor.TransformBlock ( crypted, cryptPos, blockSize, tempBuffer, 0 );
			resultWriter.Write ( tempBuffer, 0, tempLength );
			// Advances by blockSize, not tempLength: with padding enabled, the decryptor can hold
			// back a block and return fewer bytes than it consumed, then release them in
			// TransformFinalBlock.
			cryptPos		+= blockSize;
		}
		
		byte[] finalBlock	= decryptor.TransformFinalBlock ( crypted, cryptPos, cryptLen - cryptPos );
		resultWriter.Write ( finalBlock );
		
		resultWriter.Flush();
		resultStream.Flush();
		
		return resultStream.ToArray();
	}
	
	
	
	/// <summary>
	/// The result has b1's length; b2 must be at least as long or indexing throws.
	/// </summary>
	private static byte[] XORBytes ( byte[] b1, byte[] b2 )
	{
		byte[] result = new byte [ b1.Length ];
		for ( int i = 0; i < b1.Length; i++ )
			result[ i ] = (byte)( b1[ i ] ^ b2[ i ] );
		
		return result;
	}
	
	
	
	
	// Middleware to always encrypt queries after crypto handshake
	private void PreProcessQuery ( IDictionary<string, string> data )
	{
		// Handshake queries already carry "crypto" and go out unchanged.
		if(data.ContainsKey("crypto"))
			return;
		
		// The whole query is replaced in place by crypto/sid/data, so the caller's dictionary is
		// what DataExchange sends.
		var json			= Json.Serialize(data);
		var ecrypted_query	= Encrypt ( Encoding.ASCII.GetBytes (json) );
		var crypted_b64		= Convert.ToBase64String ( ecrypted_query );
		
		data.Clear();
		data["crypto"]	= 1.ToString ();
		data["sid"]		= sessionId.ToString ();
		data["data"]		= crypted_b64;
	}
	
	/// <summary>
	/// Only dictionary responses with both "crypto" and "data" are decrypted; anything else is
	/// returned as it came.
	/// </summary>
	private object PostProcessQuery ( object response )
	{
		var responseDict = response as Dictionary<string, object>;
		if(responseDict == null || !responseDict.ContainsKey("crypto") || !responseDict.ContainsKey("data"))
			return response;
		
		// The flag must parse as a bool ("True"/"false"); any other value makes bool.Parse throw.
		var isCrypto = bool.Parse(responseDict["crypto"].ToString());
		
		if(!isCrypto)
		{
			// Might not want to crypt - must also allow plain queries
			return response;
		}
		
		var data	= responseDict["data"].ToString();
		var encrypted = Convert.FromBase64String(data);
		var decryptedJson = Encoding.ASCII.GetString(Decrypt(encrypted));
		// The decrypted JSON replaces the original response object for the caller.
		return Json.Deserialize(decryptedJson);
	}
}
