using UnityEngine;
using System.Collections;
using System.IO;

public class AvatarSharingManager : MonoBehaviour
{
	private static AvatarSharingManager s_instance = null;

	public static AvatarSharingManager Instance
	{
		get
		{
			return createInstance();
		}
	}

	static public AvatarSharingManager createInstance()
	{
        if (s_instance == null)
        {
			s_instance = (Object.Instantiate(Resources.Load("AvatarSharingManager") as GameObject) as GameObject).GetComponent<AvatarSharingManager>();
        }
		return s_instance;
	}

#if UNITY_ANDROID
	public static string m_destPath	{ get { return "sdcard"; } }

	public void ShareAvatar()
	{
		StopCoroutine("SavePicture");
		StartCoroutine("SavePicture");
	}

	
	
	IEnumerator SavePicture()
	{
		Debug.Log("Start saving Picture...");
		
		string sourceFile = Application.persistentDataPath + "/ScreenShot.png";
		string destFile = m_destPath + "/ScreenShot.png";
		
		while (!File.Exists(sourceFile))		// Check wether picture is saved or not
		{
			yield return null;
		}
		Debug.Log("Picture Saving is done");

		if (File.Exists(destFile))				// If destination file exists, we will delete it 
		{
			File.Delete(destFile);
		}
		
		File.Copy(sourceFile, destFile);		// Then copy source file to destination file
		
		Debug.Log("Copy Picture is called here");
		
		
		
		while (!File.Exists(destFile))			// Time to check wether source is copied to destination or not.
		{
			yield return null;
		}
		Debug.Log("Picture is copied...");
		
		
		File.Delete(sourceFile);				// After copying, we will delete source file 
		
		Debug.Log("Delete Picture is called here...");
		
		yield return null;	

		Debug.Log("Finished SavePicture");
		
		FacebookShareManager.Instance.OnMsdkInitialized();
        FacebookShareManager.Instance.publishOnFacebookWall("Test message", destFile);
		
		
	}

#endif
}
