/*
 * Stores each memo as a text file named after its GUID with a .memo extension, in a Memo folder
 * under Unity's persistent data path. Saving serializes the memo and writes the whole file, and
 * listing returns either full paths or just file names. Reading deserializes the text, passes the
 * file's creation time along and restores the ID from the file name, while deleting removes one
 * file. Every method catches exceptions and returns null or false instead of throwing.
 */
using System.IO;
using System;
using UnityEngine;

/// <summary>
/// メモIOシステム
/// </summary>
public class MemoIOSystem : Singleton<MemoIOSystem>
{
    // ディレクトリパス。
    private const string DirectoryName = "/Memo/";

    // ディレクトリのフルパス
    private string Directory
    {
        // DirectoryName begins and ends with a slash, so it is concatenated directly and
        // Path.Combine can add a file name after it.
        get { return Application.persistentDataPath + DirectoryName; }
    }

    /// <summary>
    /// メモを保存する。
    /// </summary>
    /// <returns>ファイルパス。</returns>
    /// <param name="memoData">メモを保存するオブジェクト。</param>
    public string SaveMemo(MemoData memoData)
    {
        DateTime now = DateTimeEx.Now;

        string fileName = memoData.ID.ToString() + ".memo";
        string filePath = Path.Combine(Directory, fileName);
        // Checked before writing so the failure path knows whether the file is new.
        bool isExist = File.Exists(filePath);

        try
        {
            if (!System.IO.Directory.Exists(Directory))
            {
                System.IO.Directory.CreateDirectory(Directory);
            }

            string serializedText = MemoData.Serialize(memoData);
            File.WriteAllText(filePath, serializedText);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            // A file that did not exist before is removed after a failed write, so no partial new
            // memo is left, while an older file is left in place.
            if (!isExist)
            {
                DeleteMemo(fileName);
            }
            return null;
        }

        return filePath;
    }

    /// <summary>
    /// 全てのメモのファイルパスを取得する。
    /// </summary>
    /// <returns>ファイルパス。</returns>
    public string[] GetAllMemoFilePath()
    {
        string[] paths = null;

        try
        {
            if (!System.IO.Directory.Exists(Directory))
            {
                System.IO.Directory.CreateDirectory(Directory);
            }

            paths = System.IO.Directory.GetFiles(Directory, "*.memo", SearchOption.TopDirectoryOnly);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return null;
        }

        return paths;
    }

    /// <summary>
    /// 全てのメモのファイル名を取得する。
    /// </summary>
    /// <returns>ファイル名。</returns>
    public string[] GetAllMemoFileName()
    {
        string[] paths = GetAllMemoFilePath();
        for (int i = 0; i < paths.Length; ++i)
        {
            paths[i] = Path.GetFileName(paths[i]);
        }
        return paths;
    }

    /// <summary>
    /// メモファイルを読み込む。
    /// </summary>
    /// <returns>メモを保存するオブジェクト。</returns>
    /// <param name="fileName">ファイル名。</param>
    public MemoData ReadMemo(string fileName)
    {
        string filePath = Path.Combine(Directory, fileName);

        try
        {
            if (!System.IO.Directory.Exists(Directory))
            {
                return null;
            }

            DateTime creationTime = File.GetCreationTime(filePath);
            string readData = File.ReadAllText(filePath);
            MemoData memoData = MemoData.Deserialize(readData, creationTime);
            // Strips the five-character .memo suffix, so a name like
            // 3f2504e0-4f89-11d3-9a0c-0305e82c3301.memo yields the GUID text; any other name makes
            // the Guid constructor throw, and the method returns null.
            string uniqueId = fileName.Substring(0, fileName.Length - ".memo".Length);
            Guid id = new Guid(uniqueId);
            memoData.SetID(id);
            return memoData;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return null;
        }
    }

    /// <summary>
    /// メモファイルを削除する。
    /// </summary>
    /// <returns>成功したか。</returns>
    /// <param name="fileName">ファイル名。</param>
    public bool DeleteMemo(string fileName)
    {
        string filePath = Path.Combine(Directory, fileName);

        try
        {
            if (!System.IO.Directory.Exists(Directory))
            {
                return false;
            }

            File.Delete(filePath);
        }
        catch
        {
            return false;
        }

        return true;
    }
}
