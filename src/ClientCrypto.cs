/*
 * Stores data on disk encrypted with AES. A password comes from RSA-decrypting the embedded base64
 * value with the embedded XML key, and PBKDF2 turns that password plus the device identifier (as
 * salt) into key and IV. Save and Load send a generic object through BinaryFormatter, base64 and
 * encryption to bbb.dt, while SaveGame, LoadGame, IsExistGame and DeleteGame handle a JSON string
 * in unfinishedgame.dt. Each file has its own lock, and read failures are logged and come back as
 * an empty string or default(T).
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class ClientCrypto {

    /// <summary>
    /// This is the salt for key derivation. It is set only in Load, so it stays null until Load has
    /// run once.
    /// </summary>
    private static string deviceUniqueIdentifier;

    private static string _persistentDataPath;

    /*　秘匿情報を複合化するクラス メソッド呼び出し結果を変数に再格納し、変数本来の値は秘匿化する
     * 操作する方法が見つかれば永続的に操作可能
     * メモリハッキングに対しては無防備
     *  */

    //An example of Encrypting
    private static void ExampleAES2() {
        //password保存
        string xml = _xml;

        //暗号
        string encrypted = CipherUtility.Encrypt<AesManaged>(xml, ClientCrypto.sweet, ClientCrypto._salt);

        //複号
        string decrypted = CipherUtility.Decrypt<AesManaged>(encrypted, ClientCrypto.sweet, ClientCrypto._salt);

        // This example uses the stored base64 string itself as the password, not the RSA-decrypted
        // value that GetSweet returns.
        Debug.Log(string.Format("encrypted:{0} \nroundtrip:{1}", encrypted, decrypted == xml));
    }

    //RSA
    private static string GetSweet() {
        RSACryptoServiceProvider rsa = GetRSA();
        // Passing false selects PKCS#1 v1.5 padding instead of OAEP, and the result is read as
        // ASCII. A new RSA provider is built and this decryption is repeated on every encrypt and
        // decrypt.
        byte[] rsaPaddingDecrypt = rsa.Decrypt(Convert.FromBase64String(sweet), false);
        string password = Encoding.ASCII.GetString(rsaPaddingDecrypt);
        return password;
    }

    private static RSACryptoServiceProvider GetRSA()
    {
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        rsa.FromXmlString(_xml);

        return rsa;
    }

    private static string persistentDataPath
    {
        get
        {
            if (_persistentDataPath == null)
            {
                _persistentDataPath = Application.persistentDataPath;
            }
            return _persistentDataPath;
        }
    }

    private static string EncryptBase64(string text)
    {
        // The device identifier acts as salt, so data written on one device gives a different key
        // on another and will not decrypt there.
        string salt = deviceUniqueIdentifier;
        string encrypted = CipherUtility.Encrypt<AesManaged>(text, GetSweet(), salt);
        return encrypted;
    }

    private static string DecryptBase64(string encryptedBase64)
    {
        string salt = deviceUniqueIdentifier;
        string decrypted = CipherUtility.Decrypt<AesManaged>(encryptedBase64, GetSweet(), salt);
        return decrypted;
    }

    public static T Load<T>()
    {
        lock (lockThis)
        {
            deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
            T returnedObject = LoadEncryptedString<T>();
            return returnedObject;
        }
    }

    public static bool Save<T>(T pData)
    {
        lock (lockThis)
        {
            return SaveEncryptedString<T>(pData);
        }
    }

    public static bool SaveGame(string json)
    {
        lock (lockGame)
        {
            // Neither SaveGame nor LoadGame sets the salt, so both depend on an earlier Load; with
            // a null salt, Encoding.Unicode.GetBytes throws.
            string encrypted = ClientCrypto.EncryptBase64(json);
            // WriteAllText replaces any earlier saved game in full. Errors are not caught here and
            // reach the caller, so true means only that the write finished.
            File.WriteAllText(Path.Combine(ClientCrypto.persistentDataPath, "unfinishedgame.dt"), encrypted);
        }
            return true;
    }

    //json
    public static string LoadGame() {
        lock (lockGame)
        {
            try {
                // A missing file and a failed decryption both come back as an empty string, so
                // callers cannot tell them apart.
                string encrypted = File.ReadAllText(Path.Combine(path1: ClientCrypto.persistentDataPath, path2: "unfinishedgame.dt"));
                string decrypted = ClientCrypto.DecryptBase64(encrypted);
                return decrypted;
            }
            catch(FileNotFoundException)
            {
                Debug.Log("FileNotFound");
            }
            catch (Exception e) {
                Debug.Log(e.StackTrace);
            }

            return string.Empty;
        }
    }

    public static bool IsExistGame() {
        lock (lockGame)
        {
            try
            {
                // File.Exists returns false for a missing file instead of throwing, so these
                // handlers only see errors from building the path.
                return File.Exists(Path.Combine(path1: ClientCrypto.persistentDataPath, path2: "unfinishedgame.dt"));
            }
            catch (FileNotFoundException)
            {
                Debug.Log("FileNotFound");
            }
            catch (Exception e)
            {
                Debug.Log(e.StackTrace);
            }
        }
        return false;
    }

     public static void DeleteGame(){
        lock (lockGame)
        {
            try
            {
                // File.Delete does not throw when the file is absent and its folder exists, so
                // deleting twice does nothing the second time.
                File.Delete(Path.Combine(path1: ClientCrypto.persistentDataPath, path2: "unfinishedgame.dt"));
            }
            catch (FileNotFoundException)
            {
                Debug.Log("FileNotFound");
            }
            catch (Exception e)
            {
                Debug.Log(e.StackTrace);
            }
        }
    }

    private static bool SaveEncryptedString<T>(T pData)
    {
        // The object is serialised by BinaryFormatter and base64-encoded before encryption, so T
        // must be marked [Serializable].
        string json = SerializeObject<T>(pData);

        //Do encrypting
        string encrypted = EncryptBase64(json);
           
        //Write
        File.WriteAllText(Path.Combine(path1: ClientCrypto.persistentDataPath,path2: "bbb.dt"),encrypted);
        return true;
    }

    private static T LoadEncryptedString<T>()
    {
        //Read
        try
        {
            string encrypted = File.ReadAllText(Path.Combine(path1: ClientCrypto.persistentDataPath, path2: "bbb.dt"));
            string decrypted = ClientCrypto.DecryptBase64(encrypted);

            T val = DeSerializeObject<T>(decrypted);
            return val;
        }
        catch (FileNotFoundException)
        {
            Debug.Log("FileNotFound");
        }
        catch (Exception e)
        {
            Debug.Log(e.StackTrace);
        }

        // A missing file and any read, decrypt or deserialise error all end here, with default(T),
        // which is null for reference types.
        return default(T);
    }

    private static string SerializeObject<T>(T toSerialize)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        try{
            formatter.Serialize(stream, toSerialize);
            return Convert.ToBase64String(stream.ToArray());
        }
        finally{
            stream.Close();
        }
    }

    private static T DeSerializeObject<T>(string strObj)
    {
        // Empty input returns default(T) and never reaches Convert or Deserialize.
        if (strObj.Length <= 0) return default(T);

        BinaryFormatter formatter = new BinaryFormatter();
        byte[] bytes = Convert.FromBase64String(strObj);
        MemoryStream stream = new MemoryStream(bytes);

        try
        {
            // If the stored object is not a T, this cast throws InvalidCastException, which
            // LoadEncryptedString logs before returning default(T).
            return (T)formatter.Deserialize(stream);
        }
        finally
        {
            stream.Close();
        }
    }

    //crypt password string
    private static string sweet = "Laixk2RRfIG/20MyRV1BuABsABbStQVu0o9JkpZs84VPTG3Nkg2jo1+2oKlYe7qRUk0C+5jd7VLRyMHcmr6SUFzeFjXu4ZEKRuEUgi2OhobYFbWdRUvVedzr8in5IF96aqaChl1MHVdkYiSDu4xkNjQRJHrwFNWk+6cnHL6vmmI757qqGBz+k3Hh+VccJgsbxaK+Fmrvpi2KqViILvV+0N1qaIbKsgMD8rKzuDhqe78i1vgqAH7ZuD+8DGx68rmXxHKg6oZN866nVH9nTsGjUkoIQQb+jUJ4I1T2ad7xuogd+Ur7cB6tzw4hkN0IKpD48RksfwkBOY7qD6BV8qMdqg==";

    //salt for aes
    private static string _salt = "<AES_SALT>";

    //xml for password
    private static string _xml = "<RSAKeyValue><Modulus>1juA4dKRXu9zpfLNd13mvPp+eoeExUVKv/Jr5VyScq1PXbawQi1l4ZbZfvVJxLz3apvstHG9+F3sUNXNdLTKLTuUvQDm8X0clr95QDrBAB9xiuZbADtOwGS8REC7AhpjT2zggY+MQNDG2tvXm885iFtvIUHAGvfR+AtAB7CtAPb3EW5NboU8NsWGc84T2myoPXoKZOlC/77nZ5dFRqTSfw3FIVfdGre1OCENCrnPhfnp0/1TTqWaNkxR0tAlNm5mjnGWrGQ3O0JhLft0C1+KbnPuIRndrYTNJVM/n1noRPmj44WvahQVcGUo/Jp3PhmGkE+a7dHlr4Dbe57+pPfZ8Q==</Modulus><Exponent>AQAB</Exponent><P>7Ji8zAuLO9lSdRk6UZYBLTwUlFxSKSGHUd/O7rto8Vco/g+KwCSwR6Eo/wax9SQdBj3s9L94y+BJWIQiiOS7BGZWqUsDFq2J+3ehcKVWqtFv0DFpTyZJz6+g4v/BAu6jzuR2WA8WLv7pN9mtjrhxNMbvvHyFcJLtz4+U8YBilPM=</P><Q>58080rCZalNGwdS5bA80tjHSOW85pyB4cBkMAPqVFVT8rOTtG7X4iNw+KL4AbQiCDJQktAcYzVSzBib2euQR8h3W9u37jaFE8jgiG8WzALWR7e8aqTgmN1/dG/+1r8d8VGpiq2UkPFLofL4x+J4ZK1EIZlJWIBkFFfa9TFcxnos=</Q><DP>Ps8VX724yryYrUlzN/FwgoeuluwjS5QBDnUxxCKwa1FOKpQJq5SRz5IzBfDLEV7y7ZNG8npaIRV7oyoA2QKPu01HuE2Xlk+fj8hkbTkXVuWen1BeuopZke738QsgPB0KE4SG/j2TEArP8umwr3C7bN1bC1irPAVlaHKfgbUpdo0=</DP><DQ>cd2GkDSB2BH6QwK85tD9YrZMfzwcxPUVVHNpSx3MmAL8b+2wb5lO8ePGgPr8eJLiV016ThjiXRLLMi13jFx2WEnCK+AxXpwmoxlh3+SYjrOicI+wuAlF9JOZqMROun8ymsD7oRf42c0cORKwt2DqGjYe+yxc9D12GxjuWg7G6As=</DQ><InverseQ>XnUV587bYnwEKPz2OmMsMo1J96z9oA351nsxks4SlERUlsuSsyR+TF90hpTBiGReuIYkudbbzkrs4wy7n7kq1Ah1Uxd98jzIkJzGgR65YPYAsZhDE7GTkXQHZUVYPdYfaIBYm03nS8tuhRaVic860wjQpHxG9+E29e2ZlzzOmvc=</InverseQ><D>O1nz3FxWautC6nRIiSvqK2vok3CtD2whh+kVDE+nwP6T0N42mbbzFVsR+ZLiM4+4qf/1xY4Hd+IpgMGi8JTPuFVb4Tr5QGkNfRQh9vHwG2Uas0UbbAaCTFn8MJqQVMZTwiLjVfGbhS9yEBs88g0onsbaFGgfXTlQIfyX6il/3JaNWtvyNDf/CWV6SJaTMJ3yS6G6dbDGg5wLtlCWEgOrz0v/SHRs1D7sDnFG/C49lLZOf9k2/wkvuBnavyOErtc9b5KhmhnHaRuZIRxC3xA7N3rSoq7kfxK9yDmy9Djh0ygd79Kgt3VspJjsc6W4pjnqCggNnuJW7iuruyBe/+f+Kw==</D></RSAKeyValue>";

    //cert for password file
    private static string _cert = "<CERT_BASE64>";


    //完了（一度きり）のためにロックする
    private static System.Object lockThis = new System.Object();

    //ゲームデータのためにロックする
    private static System.Object lockGame = new System.Object();

    //暗号化抽象クラス aes対応
    private class CipherUtility
    {
        public static string Encrypt<T>(string value,string password,string salt) where T : SymmetricAlgorithm,new()
        {
            //Generate Key

            DeriveBytes rgb = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));
            SymmetricAlgorithm algorithm = new T();

            // KeySize and BlockSize are in bits, so >> 3 gives bytes. With AesManaged defaults of
            // 256 and 128, this takes 32 key bytes and then the next 16 bytes as IV from one
            // PBKDF2 stream, so password and salt fix both.
            byte[] rgbKey = rgb.GetBytes(algorithm.KeySize >> 3);
            byte[] rgbIV = rgb.GetBytes(algorithm.BlockSize >> 3);


            ICryptoTransform transform = algorithm.CreateEncryptor(rgbKey, rgbIV);
            using (MemoryStream buffer = new MemoryStream())
            {
                using (CryptoStream stream = new CryptoStream(buffer, transform, CryptoStreamMode.Write))
                {
                    // Text is written as UTF-16, and Decrypt reads with the same encoding.
                    // Disposing the writer flushes it and closes the CryptoStream, which writes
                    // the final padded block; ToArray still works on the closed MemoryStream.
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.Unicode))
                    {
                        writer.Write(value);
                    }
                }
                return Convert.ToBase64String(buffer.ToArray());
            }
        }

        public static string Decrypt<T>(string text,string password,string salt) where T : SymmetricAlgorithm,new()
        {
            //Generate Key
            DeriveBytes rgb = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));
            SymmetricAlgorithm algorithm = new T();

            byte[] rgbKey = rgb.GetBytes(algorithm.KeySize >> 3);
            // Key bytes must be drawn before IV bytes, in the same order as Encrypt, or neither
            // value matches the one used to encrypt.
            byte[] rgbIV = rgb.GetBytes(algorithm.BlockSize >> 3);

            //Create Transform
            ICryptoTransform transform = algorithm.CreateDecryptor(rgbKey, rgbIV);
            // Bad base64 throws FormatException, and a wrong key or salt mostly fails the padding
            // check with CryptographicException. Neither is caught here.
            using(var bstream = new MemoryStream(Convert.FromBase64String(text)))
            {
                using (CryptoStream stream = new CryptoStream(bstream, transform, CryptoStreamMode.Read))
                {
                    using (StreamReader reader = new StreamReader(stream, Encoding.Unicode))
                    {
                        //暗号化された文字列を複合化する
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
