/*
 * Reads the app's first signing certificate through the Android PackageManager and compares its
 * Java hashCode with a fixed value. The hash that was read is kept in myHash. A separate helper
 * turns bytes into an MD5 hex string.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class SignatureVerify
{
	internal static int myHash = 0;

	public static bool IsCorrect()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject package = jo.Call<AndroidJavaObject>("getPackageManager");
		
		string packageName= jo.Call<string>("getPackageName");
		int GET_SIGNATURES = package.GetStatic<int>("GET_SIGNATURES");
		AndroidJavaObject packageInfo = package.Call<AndroidJavaObject>("getPackageInfo", packageName, GET_SIGNATURES);
		
		AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
		if (signatures != null && signatures.Length > 0)
		{
			// Only the first signature is checked. When there are none, the result is false and
			// myHash keeps its previous value.
			int hash = signatures[0].Call<int>("hashCode");
			myHash = hash;
			{
				return hash == 1368266905;
			}
		}
		return false;
	}

	private static string GetMD5Hash(byte[] bytedata)
	{
		byte[] hashedByte;

		try
		{
			System.Security.Cryptography.MD5 md5CryptoService = new System.Security.Cryptography.MD5CryptoServiceProvider();
			hashedByte = md5CryptoService.ComputeHash(bytedata);
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < hashedByte.Length; ++i)
			{
				// x2 writes each byte as two lowercase hex digits, so a 16-byte MD5 digest becomes
				// 32 characters.
				sb.Append(hashedByte[i].ToString("x2"));
			}
			return sb.ToString();
		}
		catch (Exception ex)
		{
			// Any failure is rethrown as a plain Exception that carries only the original message.
			throw new Exception("GetMD5Hash() fail,error:" + ex.Message);
		}
	}
}
