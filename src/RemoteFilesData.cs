/*
 * Keeps the song list and localization text in step with a remote server and stores downloaded CSV
 * and MP3 files under the persistent data path. One instance survives scene loads. CheckVersions
 * compares stored version strings with remote ones and either downloads newer CSVs in coroutines
 * or falls back to the saved file or a bundled Resources asset. Songs are fetched by
 * PrepareRemoteData or copied from the streaming path, and currentFileStatus, GetProgress and
 * GetError report on the shared MP3 download. The player's own songs live in localSongList and are
 * rewritten to songlocal.csv on each add or remove.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;

public class RemoteFilesData : MonoBehaviour
{
	public static string configFileName = "songconfig.csv";
	public const string languageFileName = "localization.csv";
	public static RemoteFilesData instance;
	/// <summary>
	/// Holds the latest MP3 download started by DownloadMp3Data, which GetProgress and GetError
	/// read. The CSV and streaming-copy coroutines use their own locals and never touch it.
	/// </summary>
	WWW www;

	[HideInInspector]
	public FILE_DATA_STATUS currentFileStatus;
	public Dictionary<string, Item> songList;
	public Dictionary<string, Item> localSongList;

	public bool isCheckedVersions = false;
	/// <summary>
	/// When one of these songs is missing locally, IsNewData copies it from the streaming path
	/// instead of reporting that it needs a download.
	/// </summary>
	string[] alreadySongs = { "The_Cavalry.mp3" };

	// Use this for initialization
	void Awake()
	{
		// The first instance becomes the singleton. Later copies destroy themselves so the
		// dictionaries are not replaced.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (this.gameObject);

			songList = new Dictionary<string, Item>();
			localSongList = new Dictionary<string, Item>();
		
		} else if (instance != null) {
			Destroy (this.gameObject);	
		}

	}

	public void CheckVersions()
	{


		// IsReady polls this method, so the flag limits the comparison and downloads to one pass.
		if (isCheckedVersions) {
			return;
		}

		isCheckedVersions = true;

		//check song config version
		var localDataVersion = new Version(Configuration.GetDataVersion());
		// Version compares each part as a number, so "1.2" < "1.10" because 2 < 10.
		var remoteDataVersion = new Version(RemoteVariables.DataVersion);

		if (localDataVersion < remoteDataVersion) {
			StartCoroutine (DownloadCSVData (configFileName));

		} else {

			LoadConfigData();
		}


		//check language version
		var localLanguageVersion = new Version(Configuration.GetLanguageVersion());
		var remoteLanguageVersion = new Version(RemoteVariables.LanguageVersion);

		if (localLanguageVersion < remoteLanguageVersion) {
			StartCoroutine (DownloadCSVData (languageFileName));
		}

		// Runs before the coroutines finish. Dictionary.Add throws on a path already present, so a
		// second run would fail.
		LoadSongLocal();
	}

	public void CopyFileStreaming(string fileName){
		StartCoroutine (IECopyFileStreaming (fileName));
	}

	public bool IsReady()
	{
		if (RemoteVariables.loaded) {
			this.CheckVersions ();
		}
		// Ready only after the remote variables are loaded and some config has filled songList.
		return (songList.Count) > 0 && RemoteVariables.loaded;
	}

	public bool IsNewData(string song)
	{
		currentFileStatus = FILE_DATA_STATUS.NONE;
		if( File.Exists(LocalPath(song))){
			
			// The indexer throws if the song is not in songList. SaveFileBinary stores the version
			// compared here.
			if (songList[song].version > CoreData.GetSongVersion(song) ) {
				currentFileStatus = FILE_DATA_STATUS.NEED_UPDATE;
				return true;
			}

			currentFileStatus = FILE_DATA_STATUS.READY;
			return false;

		}else{
			// A missing file returns true ("download needed") unless the song is bundled. If
			// alreadySongs is empty, every missing song is copied instead. The status stays NONE
			// until the copy reaches SaveFileBinary.
			if (alreadySongs.Length > 0)
			{
				for (int i = 0; i < alreadySongs.Length; i++)
				{
					if(song == alreadySongs[i]){
						StartCoroutine (IECopyFileStreaming(song));
						return false;
					}
				}
			}else{
				StartCoroutine (IECopyFileStreaming(song));
				return false;
			}
			return true;
		}
	}

	public void PrepareRemoteData(string song)
	{
		StartCoroutine (this.DownloadMp3Data (song));
	}

	#region server data
	IEnumerator DownloadMp3Data(string song){
		
		// Replacing the shared field means a second concurrent call takes over progress reporting.
		www = new WWW (RemotePath (song));
		Debug.Log(RemotePath (song));
		yield return www;

	
		// On failure nothing is written and the status is left as it was. The message stays
		// readable through GetError.
		if (www.error == null) {
			SaveFileBinary (www.bytes, song);
		}
	}

	IEnumerator DownloadCSVData(string fileName){
		
		var www = new WWW (RemotePath (fileName));
		yield return www;
		if (fileName == configFileName) {

			if (www.error == null && www.isDone) {
				Dictionary<string, Item> config = CSVReader.GetConfig (www.text);
				// An empty parse keeps the previous list. The version is stored only after the
				// save succeeds, so a failed save leads to another download next run.
				if (config.Count > 0) {
					songList = config;

					if (this.onSongListLoaded != null) {
						this.onSongListLoaded ();
					}
					if (SaveFile (www.text, fileName)) {
						Configuration.SetDataVersion (RemoteVariables.DataVersion);
					}
				}
			}
		
			// The download failed or parsed to nothing, and no list was loaded before.
			if (songList.Count == 0) {
				LoadConfigData();
			}

		}else if (fileName == languageFileName) {

			if (www.error == null && www.isDone) {
				// The localization is saved and its version bumped only when GetDictionary reports
				// a complete parse.
				bool isComplete = LocalizationManager.instance.GetDictionary(www.text);
				if (isComplete) {
					if (SaveFile (www.text, fileName)) {
						Configuration.SetLanguageVersion (RemoteVariables.LanguageVersion);
					}
				}
			}
		}
	}


	public float GetProgress(){
		if (www != null) {
			return www.progress;
		}

		return 0;
	}

	public string GetError(){
		if (www != null) {
			return www.error;
		}

		return null;
	}

	public void DownloadConfigFile(){
		// The HEAD request is synchronous, so it blocks the caller until the server answers.
		string modifiedDate = GetModifiedDate (configFileName);
		if ( modifiedDate != null) {
			StartCoroutine(DownloadCSVData(configFileName));
		}else{
			LoadConfigData ();
		}
	}

	private string GetModifiedDate(string fileName){
		try{
			var versionRequest = HttpWebRequest.Create(RemotePath (fileName));
			versionRequest.Method = "HEAD";
			string modifiedDate = null;
			using(var resp = versionRequest.GetResponse()){
				NameValueCollection headers = resp.Headers;
				modifiedDate = headers.Get("Last-Modified");
			}

			string modifiedDateStored = PlayerPrefs.GetString("Last-Modified-" + fileName);
			// Returns the header when it differs from the stored value or nothing is stored. Any
			// exception yields null, which makes the caller load the local config.
			if (modifiedDateStored != modifiedDate || modifiedDateStored == string.Empty) {
				return modifiedDate;
			}
			return null;
		}catch{
		}
		return null;
	}

	#endregion

	#region local data

	//level name
	public static string GetFileName(int level){
		return level.ToString();
	}

	public bool SaveFile(string data, string fileName){
		try{
			FileInfo file = new FileInfo (LocalPath (fileName));
			StreamWriter writer;

			if (!file.Exists)
				writer = file.CreateText ();
			else {
				file.Delete ();		
				writer = file.CreateText ();
			}

			writer.Write (data);
			writer.Close ();
			return true;
		}
		catch (Exception ex) {
			// Returning false stops callers from recording a new version for data that was not
			// saved.
			Util.ShowMessage (ex.Message.ToString());
		}
		return false;
	}

	void SaveFileBinary(byte[] data, string fileName){
		try{
			FileInfo file = new FileInfo (LocalPath (fileName));
			// Create truncates an existing file, so the song is overwritten in full.
			var writer = new BinaryWriter( file.Create() );
			writer.Write (data);
			writer.Close ();
			currentFileStatus = FILE_DATA_STATUS.READY;

			// A version is recorded only for songs listed in songList. Other copied files get
			// none.
			if (songList.ContainsKey (fileName)) {
				CoreData.SetSongVersion (fileName, songList [fileName].version);
			}
				
		}catch (Exception ex) {
			SceneFader.instance.SetError(ex.Message.ToString());
			currentFileStatus = FILE_DATA_STATUS.ERROR;
		}
	}

	//static
	static string LoadFile(string fileName){

		// A missing file gives an empty string, not null, and callers treat empty as absent.
		string data = string.Empty;
		string filePath = LocalPath (fileName);
		if (File.Exists (filePath)) {
			StreamReader r = File.OpenText (filePath);
			data = r.ReadToEnd ();
			r.Close ();
		}
		return data;
	}

	static byte[] LoadFileBinary(string fileName){
		
		byte[] data = null;

		string filePath = LocalPath (fileName);
		if (File.Exists (filePath)) {

			using (FileStream fs = File.OpenRead(filePath))
			{
				using (BinaryReader binaryReader = new BinaryReader(fs))
				{
					data = binaryReader.ReadBytes ((Int32)fs.Length);
				}
			}
		}
		return data;
	}
	#endregion

	public void LoadConfigData(){
		string configData = null;

		// The default version means no download was ever saved, so the bundled Resources/Sound
		// asset is used.
		if (Configuration.GetDataVersion () != RemoteVariables.DefaultDataVersion) {
			configData = LoadFile (configFileName);
		}

		if (configData == null || configData == string.Empty) {
			TextAsset textAsset = Resources.Load ("Sound/" + configFileName.Replace(".csv", string.Empty)) as TextAsset;
			configData =  textAsset.text;
		}

		Dictionary<string, Item> config = CSVReader.GetConfig (configData);
		if (config.Count > 0) {
			songList = config;

			if (this.onSongListLoaded != null) {
				this.onSongListLoaded ();
			}
		}
	}

	public void LoadSongLocal(){
		string data = LoadFile ("songlocal.csv");

		Dictionary<string, Item> newSongLocal = CSVReader.GetConfig (data);
		foreach (Item item in newSongLocal.Values) {
			// Paths without ".mp3" are treated as Base64, as SaveConfigSong writes them outside
			// debug. If decoding fails, the text is kept as read.
			if (!item.path.Contains (".mp3")) {
				try{
				item.path = Util.Base64Decode(item.path);
				item.name = Util.Base64Decode(item.name);
				}catch{}
			}

			item.type = SONGTYPE.OPEN.ToString ();
			// Values below 50 are raised, e.g. 30 becomes 100.
			if (item.bmp < 50f) {
				item.bmp = 100f;
			}
			localSongList.Add (item.path, item);
		}
	}

	//save song local CSV
	public void AddSongLocal(Item song){
		// Builds a fresh dictionary with the new song added first. Adding a path that already
		// exists throws.
		Dictionary <string, Item> dictCopy = new Dictionary<string, Item> ();

		dictCopy.Add (song.path, song);

		foreach (Item item in localSongList.Values) {
			dictCopy.Add (item.path, item);
		}

		localSongList = dictCopy;

		SaveConfigSong (localSongList, "songlocal.csv");
	}

	void SaveConfigSong(Dictionary<string, Item> list, string filename){
		// Header row. Rows after it are joined by "\n" with none after the last, e.g. two songs
		// give header, row, newline, row.
		string data = "Path,Name,BMP,StartTime,Diamonds,Type,MP3 version\n";

		int index = 0;
		foreach (Item value in list.Values) {
			index += 1;
			// Outside debug, path and name are Base64-encoded, which LoadSongLocal reverses on
			// load.
			if (!Configuration.instance.isDebug) {
				data += Util.Base64Encode (value.path) + ",";
				data += Util.Base64Encode (value.name) + ",";
			}else{
				data += value.path + ",";
				data += value.name + ",";
			}

			data += value.bmp.ToString(CultureInfo.InvariantCulture) + ",";
			data += value.startTime.ToString(CultureInfo.InvariantCulture) + ",";
			data += value.diamonds + ",";
			data += value.type + ",";

			data += value.version;
			if (index < list.Count) {
				data += "\n";
			}
		}

		SaveFile (data, filename);
	}

	void OnApplicationPause(bool pauseStatus){
		// In debug only, pausing dumps the current remote song list for inspection.
		if (pauseStatus && Configuration.instance.isDebug) {
			SaveConfigSong (songList, "updateconfig.csv");
		}
	}

	public void RemoveSongLocal(string key)
	{
		// The song is removed from the audio SDK before its entry is dropped and the file
		// rewritten.
		SuperpoweredSDK.instance.RemoveMusic(key);
		localSongList.Remove (key);
		SaveConfigSong (localSongList, "songlocal.csv");
	}

	public bool IsLocalSong(string songpath)
	{
		return localSongList.ContainsKey (songpath);
	}
	#region static

	public static string GetLanguageData(){
		string data = null;

		if (Configuration.GetLanguageVersion () != RemoteVariables.DefaultLanguageVersion) {
			data = LoadFile (languageFileName);
		}

		if (data == null || data == string.Empty) {
			// Bundled localization is read from the root of Resources.
			TextAsset textAsset = Resources.Load (languageFileName.Replace(".csv", string.Empty)) as TextAsset;
			data =  textAsset.text;
		}

		return data;
	}
	public static string RemotePath(string fileName){

		if (fileName == configFileName) {
			return RemoteVariables.ConfigPath;
		} else if (fileName == languageFileName) {
			// The language file sits beside the config file, e.g. "a/b/songconfig.csv" gives
			// "a/b/localization.csv".
			int index = RemoteVariables.ConfigPath.LastIndexOf ("/");
			return RemoteVariables.ConfigPath.Substring (0, index) + "/" + languageFileName;
		}
		// The name is appended directly, so DataPath must end with a separator.
		return RemoteVariables.DataPath + fileName;
	}

	public static void DeleteLocalFile(string fileName){
		string path = LocalPath (fileName);
		if (File.Exists (path)) {
			File.Delete (path);
		}
	}

	public static string LocalPath(string fileName){
		return Application.persistentDataPath + "/" + fileName;
	}

	public static string StreamingURL ()
	{
		// A jar URL into the assets folder of the package at Application.dataPath, which WWW can
		// read.
		string route = "jar:file://" + Application.dataPath + "!/assets/";
		return route;
	}
	#endregion
	IEnumerator IECopyFileStreaming (string fileName)
	{
		WWW www = new WWW (StreamingURL() + fileName);
		yield return www;
		if (www.error == null) {
			SaveFileBinary (www.bytes, fileName);
		}
	}

	/// <summary>
	/// Raised whenever songList is replaced by a downloaded or locally loaded config.
	/// </summary>
	public delegate void SongListLoadedHandler ();
	public event SongListLoadedHandler onSongListLoaded;
}
