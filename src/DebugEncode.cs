/*
 * A debug menu page that draws one row of text fields for an IV, key and data value, plus a
 * button. Pressing the button reads a fixed file whole and decrypts its bytes with AES (Rijndael)
 * in ECB mode with PKCS7 padding through Decrypt1, writing the result to a .png file. It then
 * passes the same bytes to Decrypt, writes that result to a second file and logs the input length.
 * The button handler uses its own Base64-decoded key, not the typed field values.
 */
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// 暗号化されたファイルを復号するデバッグメニュー
/// </summary>
public class DebugEncode : DebugMenu {
    private string mIv = string.Empty;
    private string mPassword = "Please..";
    private string mDataArray = "+/DV+jqs1B11zpX3+SiK0ga8nuXjKdZ0";
    private string mDecode = string.Empty;
    /// <summary>
    /// コンストラクタです
    /// </summary>
    public DebugEncode()
        : base("Encode")
    {

    }
    /// <summary>
    /// 描画処理
    /// </summary>
    public override void OnGui()
    {
        // Controls sit left to right on row y = ButtonHeight * 2, each moving x by ButtonWidth, so
        // the button lands at x = 6 * ButtonWidth.
        float x = 0;
        GUI.Label(new Rect(x, ButtonHeight * 2, ButtonWidth, ButtonHeight), "IV");
        x += ButtonWidth;
        // GUI.TextField returns the edited text each frame, so assigning it back is what keeps
        // typed input.
        mIv = GUI.TextField(new Rect(x, ButtonHeight * 2, ButtonWidth, ButtonHeight), mIv);
        x += ButtonWidth;
        GUI.Label(new Rect(x, ButtonHeight * 2, ButtonWidth, ButtonHeight), "KEY");
        x += ButtonWidth;
        mPassword = GUI.TextField(new Rect(x, ButtonHeight * 2, ButtonWidth, ButtonHeight), mPassword);
        x += ButtonWidth;
        GUI.Label(new Rect(x, ButtonHeight * 2, ButtonWidth, ButtonHeight), "DataArray");
        x += ButtonWidth;
        mDataArray = GUI.TextField(new Rect(x, ButtonHeight * 2, ButtonWidth, ButtonHeight), mDataArray);
        x += ButtonWidth;
        if (GUI.Button(new Rect(x, ButtonHeight * 2, ButtonWidth, ButtonHeight), "encode"))
        {
            var fs = new FileStream("/Users/bramerel/Package/collection_1", FileMode.Open, FileAccess.Read);
            var br = new BinaryReader(fs);
            // The (int) cast on Length limits this single read to files under 2 GB.
            var dataArray = br.ReadBytes((int)fs.Length);
            fs.Close();
            string ex = "KEYPLACEHOLDERKEYPLACEHOLDERKEY0";
            // The decoded key must be 16, 24 or 32 bytes, or setting Rijndael's Key throws.
            var pass = System.Convert.FromBase64String(ex);
            var new_d = Decrypt1(dataArray, pass);
            var fs2 = new FileStream(@"/Users/bramerel/Package/collection_1.png", FileMode.Create, FileAccess.Write);
            fs2.Write(new_d, 0, new_d.Length);
            fs2.Close();
            new_d = Decrypt(dataArray, pass);
            fs2 = new FileStream(@"/Users/bramerel/Package/collection_2.png", FileMode.Create, FileAccess.Write);
            fs2.Write(new_d, 0, new_d.Length);
            fs2.Close();
            Log.M("length = " + dataArray.Length);
        }

        x = 0;
        GUI.Label(new Rect(x, ButtonHeight * 3, ButtonWidth * 10, ButtonHeight), mDecode);
        x += ButtonWidth;
    }

    public byte[] Decrypt(byte[] EncryptedValue, byte[] password)
    {
        return null;
    }

    /// <summary>
    /// AESを使った復号メソッド。
    /// </summary>
    /// <param name="bsFile">暗号化されているファイルのデータ部分</param>
    /// <param name="password">暗号化に用いるパスワード</param>
    /// <returns>復号されたデータ部分</returns>
    public byte[] AesDecryptor(byte[] bsFile, byte[] password)
    {
        var oRijndael = new RijndaelManaged();
        oRijndael.Key = password;
        var oDecryptor = oRijndael.CreateDecryptor();
        // The class defaults for mode, padding and IV apply, since only Key is set.
        return oDecryptor.TransformFinalBlock(bsFile, 0, bsFile.Length);
    }

    public byte[] Decrypt1(byte[] toDecrypt, byte[] key)
    {
        byte[] keyArray = key;
        byte[] toEncryptArray = toDecrypt;

        var rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        // ECB takes no IV and decrypts each 16-byte block alone; PKCS7 removes 1 to 16 trailing
        // bytes, e.g. 32 bytes ending in 0x04 give 28.
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        var cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return resultArray;
    }
}
