using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Computes an MD5 hex digest of a fixed string when the object wakes and stores the result in
/// hashString.
/// </summary>
public class md5 : MonoBehaviour
{
    public string inputString;
    public string hashString;

    void Awake()
    {
        MD5 createHash = MD5.Create();
      inputString = "channel=toutiaotest&package_name=com.pelvatro.hp2048&device_idA-0-M-0-ebe80a2485e52f9bd096a13f9fc064f0&timestamp1617281145522";
          hashString = GetMD5Hash(createHash, inputString);
    }

    private string GetMD5Hash(MD5 md5Hash, string input)
    {

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" gives two lowercase hex digits per byte, so a 16-byte digest becomes 32
            // characters.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    // Verify a hash against a string.
    private bool VerifyMD5Hash(MD5 md5Hash, string input, string hash)
    {
        // Hash the input.
        string hashOfInput = GetMD5Hash(md5Hash, input);

        // Create a StringComparer an compare the hashes.
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        // Comparison ignores case, so uppercase and lowercase hex digests both match.
        if (0 == comparer.Compare(hashOfInput, hash))
        {
            return true;
        }
        else
        {
            return false;
        }
    }



}
