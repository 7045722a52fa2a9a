/*
 * Stores, loads and deletes PNG textures in Application.persistentDataPath. Every method
 * lowercases fileName, so names differing only in case share one file.
 */
using UnityEngine;
using System.IO;
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class AvatarsManager : MonoBehaviour {
	public void SaveTextureToFile(Texture2D texture,  string fileName)
	{
			byte [] _bytes=texture.EncodeToPNG(); 
			// FileMode.Create overwrites an existing file with the same lowercased name.
			string _fileSaved = Application.persistentDataPath+"/"+fileName.ToLower();
			Debug.Log("Saving file into: "+_fileSaved);
			FileStream _file = File.Open(_fileSaved, FileMode.Create); 	
			BinaryWriter _binary =  new BinaryWriter(_file);
			_binary.Write(_bytes); 
			_file.Close();
	}
	
	public void DeleteTexture(string fileName)
	{
			Debug.Log("Deleting file:"+fileName.ToLower());
			// Missing files are ignored, so deleting twice does nothing the second time.
			if(!System.IO.File.Exists(Application.persistentDataPath+"/"+fileName.ToLower()))
				return;
			System.IO.File.Delete(Application.persistentDataPath+"/"+fileName.ToLower());
	}

	/// <summary>
	/// Returns null when the file is missing, empty or reading throws. Otherwise it returns the
	/// decoded image, whose size comes from the PNG once LoadImage succeeds.
	/// </summary>
	public Texture2D LoadTexturefromFile(string fileName, int avatarSize)
	{	
		if(!File.Exists(Application.persistentDataPath+"/"+fileName.ToLower()))
		{
			Debug.Log("FAILED loading file: "+Application.persistentDataPath+"/"+fileName.ToLower());
			return null;
		}
		FileStream _file = File.Open(Application.persistentDataPath+"/"+fileName.ToLower(), FileMode.Open);
		if (_file != null && _file.Length > 0)
		{
			Debug.Log("Loading file: "+Application.persistentDataPath+"/"+fileName.ToLower());
			byte [] _bytes;
			try
			{
				if (_file != null && _file.Length > 0)
				{
					BinaryReader _binary =  new BinaryReader(_file);
					_bytes = _binary.ReadBytes(100000000);
					Texture2D _text2D;
					_text2D = new Texture2D(avatarSize, avatarSize);
					_text2D.LoadImage(_bytes); 
					_binary.Close ();
					return(_text2D);
				}else
				{
					return null;
				}
			}catch(Exception e){
					Debug.LogWarning(e);
			_file.Close();
			return null;
			}
		}
		_file.Close();
		return null;
	}
}
