using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class ClientCrypto {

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

        Debug.Log(string.Format("encrypted:{0} \nroundtrip:{1}", encrypted, decrypted == xml));
    }

    //RSA
    private static string GetSweet() {
        RSACryptoServiceProvider rsa = GetRSA();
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
            string encrypted = ClientCrypto.EncryptBase64(json);
            File.WriteAllText(Path.Combine(ClientCrypto.persistentDataPath, "unfinishedgame.dt"), encrypted);
        }
            return true;
    }

    //json
    public static string LoadGame() {
        lock (lockGame)
        {
            try {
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
        if (strObj.Length <= 0) return default(T);

        BinaryFormatter formatter = new BinaryFormatter();
        byte[] bytes = Convert.FromBase64String(strObj);
        MemoryStream stream = new MemoryStream(bytes);

        try
        {
            return (T)formatter.Deserialize(stream);
        }
        finally
        {
            stream.Close();
        }
    }

    //crypt password string
    private static string sweet = "<ENCRYPTED_PASSWORD_BASE64>";

    //salt for aes
    private static string _salt = "<AES_SALT>";

    //xml for password
    private static string _xml = "<RSA_PRIVATE_KEY_XML>";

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

            byte[] rgbKey = rgb.GetBytes(algorithm.KeySize >> 3);
            byte[] rgbIV = rgb.GetBytes(algorithm.BlockSize >> 3);


            ICryptoTransform transform = algorithm.CreateEncryptor(rgbKey, rgbIV);
            using (MemoryStream buffer = new MemoryStream())
            {
                using (CryptoStream stream = new CryptoStream(buffer, transform, CryptoStreamMode.Write))
                {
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
            byte[] rgbIV = rgb.GetBytes(algorithm.BlockSize >> 3);

            //Create Transform
            ICryptoTransform transform = algorithm.CreateDecryptor(rgbKey, rgbIV);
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
