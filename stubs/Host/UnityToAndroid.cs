// Stand-in for the Android app's Java class com.bravenix.moment.framework.unity.UnityToAndroid: the callbacks the game makes through AndroidJavaClass.CallStatic.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace com.bravenix.moment.framework.unity
{
	public static class UnityToAndroid
	{
		public class Call
		{
			public string Name;
			public string[] Args;
		}

		// Every callback, oldest first.
		public static List<Call> Calls = new List<Call>();

		// What the app knows by itself: the face data of each character (characterId -> facedata)
		// and the post information of each VR video (videoid -> JSON with isvr, scene_angle).
		public static Dictionary<string, string> Faces = new Dictionary<string, string>();
		public static Dictionary<string, string> VideoInfos = new Dictionary<string, string>();

		// characterId -> {"ids":..,"pkgids":..} as refreshAccessoryStatus last told.
		static Dictionary<string, string> sEquipItems = new Dictionary<string, string>();

		// The video background: file and range end from OnPlayVideo / OnSeekVideo, the frame shown.
		static string sVideoFile;
		static int sVideoEnd, sVideoFrame;
		static bool sVideoPlaying, sVideoPaused, sSeekReady;

		// The export: frames expected (startVideoRecord), last frame added, stopped.
		static bool sRecording, sRecordStopped;
		static int sRecordMaxFrame, sRecordFrame;

		// The music of the project: id and mute (OnUpdateAutoSaveMusic), files (mergeSound).
		static string sMusicId = string.Empty, sMusicFile = string.Empty, sSoundFile = string.Empty;
		static bool sMute;

		[DllImport("Image", EntryPoint = "start")]
		static extern bool startExport(string filename, string soundfile, int maxFrames);

		public static void Reset()
		{
			Calls.Clear();
			Faces.Clear();
			VideoInfos.Clear();
			sEquipItems.Clear();
			sVideoFile = null;
			sVideoEnd = sVideoFrame = 0;
			sVideoPlaying = sVideoPaused = sSeekReady = false;
			sRecording = sRecordStopped = false;
			sRecordMaxFrame = sRecordFrame = 0;
			sMusicId = sMusicFile = sSoundFile = string.Empty;
			sMute = false;
		}

		static void Record(string name, params object[] args)
		{
			string[] texts = new string[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				object a = args[i];
				texts[i] = a == null ? "null" : a is bool ? ((bool)a ? "true" : "false") : Convert.ToString(a, CultureInfo.InvariantCulture);
			}
			Calls.Add(new Call { Name = name, Args = texts });
			Console.WriteLine("host <- " + name + "(" + string.Join(", ", texts) + ")");
		}

		#region Database

		// <dbpath>/<db>, made from db/schema.sql when absent, then filled from <dbpath>/<db name>.sql
		// when the data folder has one (the rows the app ships).
		static SqliteConnection Open(string db)
		{
			string file = Path.Combine(FrameworkManager.DB_FOLDER ?? string.Empty, db);
			bool created = !File.Exists(file);
			if (created)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			}
			SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
			connection.Open();
			if (created)
			{
				Run(connection, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db", "schema.sql")));
				string seed = Path.ChangeExtension(file, ".sql");
				if (File.Exists(seed))
				{
					Run(connection, File.ReadAllText(seed));
				}
			}
			return connection;
		}

		static int Run(SqliteConnection connection, string sql)
		{
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				return command.ExecuteNonQuery();
			}
		}

		static bool Execute(string db, string sql)
		{
			try
			{
				using (SqliteConnection connection = Open(db))
				{
					Run(connection, sql);
				}
				return true;
			}
			catch (SqliteException e)
			{
				Console.WriteLine("host: sql failed: " + e.Message);
				return false;
			}
		}

		// The rows as a JSON array of objects with string values; NULL columns are left out.
		public static string onQuery(string db, string sql)
		{
			Record("onQuery", db, sql);
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			using (SqliteConnection connection = Open(db))
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						Dictionary<string, string> row = new Dictionary<string, string>();
						for (int i = 0; i < reader.FieldCount; i++)
						{
							if (!reader.IsDBNull(i))
							{
								row[reader.GetName(i)] = Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
							}
						}
						rows.Add(row);
					}
				}
			}
			return JsonSerializer.Serialize(rows);
		}

		public static bool onExecuteSql(string db, string sql)
		{
			Record("onExecuteSql", db, sql);
			return Execute(db, sql);
		}

		public static void executeSql(string db, string sql)
		{
			Record("executeSql", db, sql);
			Execute(db, sql);
		}

		#endregion

		#region Files

		static bool CopyFile(string source, string target)
		{
			if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(target) || !File.Exists(source))
			{
				return false;
			}
			if (Path.GetFullPath(source) != Path.GetFullPath(target))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
				File.Copy(source, target, true);
			}
			return true;
		}

		public static void onCopy(string source, string target)
		{
			Record("onCopy", source, target);
			CopyFile(source, target);
		}

		// No video encoder: the "crop" is the whole file.
		public static string OnCropVideoFile(string sourceFile, string targetFile, int beginFrame, int endFrame)
		{
			Record("OnCropVideoFile", sourceFile, targetFile, beginFrame, endFrame);
			return CopyFile(sourceFile, targetFile) ? targetFile : string.Empty;
		}

		// The app decodes nothing for the stand-in: the image is loaded as it is stored.
		public static string onLoadEncodeImage(string imagePath)
		{
			Record("onLoadEncodeImage", imagePath);
			return imagePath;
		}

		#endregion

		#region Characters

		// Sent as (pkgids, ids) by every caller (Avatar.GetEquipItems gives ids first).
		public static void refreshAccessoryStatus(bool needBroadcast, string pkgids, string ids, string characterId)
		{
			Record("refreshAccessoryStatus", needBroadcast, pkgids, ids, characterId);
			sEquipItems[characterId] = JsonSerializer.Serialize(new Dictionary<string, string> { { "ids", ids }, { "pkgids", pkgids } });
		}

		public static string OnGetEquipItem(string characterId)
		{
			Record("OnGetEquipItem", characterId);
			string items;
			return sEquipItems.TryGetValue(characterId, out items) ? items : string.Empty;
		}

		// The character's face data; the default face "0" when the app holds none.
		public static string onInitFaceData(string characterId)
		{
			Record("onInitFaceData", characterId);
			string facedata;
			return Faces.TryGetValue(characterId, out facedata) ? facedata : "0";
		}

		// Face images live in <packagepath>/faces/<facetype>/<facedata>.png.
		public static string onGetCharacterFacePath(int facetype, string facedata)
		{
			Record("onGetCharacterFacePath", facetype, facedata);
			return Path.Combine(FrameworkManager.PACKAGE_FOLDER ?? string.Empty, "faces", facetype.ToString(CultureInfo.InvariantCulture), facedata + ".png");
		}

		public static void OnChangeFaceSuccess(string userid) { Record("OnChangeFaceSuccess", userid); }
		public static void onFocusCharacter(string characterId) { Record("onFocusCharacter", characterId); }
		public static void onSingleClick(string userId) { Record("onSingleClick", userId); }
		public static void onTouchDown(string userId) { Record("onTouchDown", userId); }
		public static void onLongClick(string characterId) { Record("onLongClick", characterId); }

		#endregion

		#region Video background

		public static void OnInitVideoTexture(int textureId, int width, int height) { Record("OnInitVideoTexture", textureId, width, height); }

		// Opens the file on frames begin..end at currentFrame; it is ready (and positioned) at once.
		public static void OnPlayVideo(string videofile, int beginFrame, int endFrame, int currentFrame, bool needSend, bool isMakeVideo)
		{
			Record("OnPlayVideo", videofile, beginFrame, endFrame, currentFrame, needSend, isMakeVideo);
			sVideoFile = videofile;
			sVideoEnd = endFrame;
			sVideoFrame = currentFrame;
			sVideoPlaying = false;
			sSeekReady = true;
		}

		public static void OnStartPlayVideo()
		{
			Record("OnStartPlayVideo");
			sVideoPlaying = true;
			sVideoPaused = false;
		}

		public static bool OnCheckVideoBackGroundReady()
		{
			Record("OnCheckVideoBackGroundReady");
			return sVideoFile != null;
		}

		// Moves to begin with the range begin..end.
		public static void OnSeekVideo(int begin, int end)
		{
			Record("OnSeekVideo", begin, end);
			sVideoEnd = end;
			sVideoFrame = begin;
			sSeekReady = true;
		}

		public static bool OnCheckSeekReady()
		{
			Record("OnCheckSeekReady");
			return sSeekReady;
		}

		public static int OnGetVideoMaxFrame()
		{
			Record("OnGetVideoMaxFrame");
			return sVideoEnd;
		}

		// The frame now in the video texture: the asked one (VBGControl counts the frames and goes
		// back to the range's begin itself) while making a video, or while playing and not paused;
		// else the one shown before.
		public static int OnUpdateVideoTexture(int seekTime, bool isRecord, bool isPause, bool isMakeVideo)
		{
			Record("OnUpdateVideoTexture", seekTime, isRecord, isPause, isMakeVideo);
			if (isMakeVideo || (sVideoPlaying && !isPause && !sVideoPaused))
			{
				sVideoFrame = seekTime;
			}
			return sVideoFrame;
		}

		public static void onPauseVideoBackGround(bool isPause)
		{
			Record("onPauseVideoBackGround", isPause);
			sVideoPaused = isPause;
		}

		public static void onUpdateVideoInfo(int left, int top, int width, int height, int videowidth, int videoheight, int begin, long end)
		{
			Record("onUpdateVideoInfo", left, top, width, height, videowidth, videoheight, begin, end);
			sVideoEnd = (int)end;
		}

		public static void onSetVideoVolume(float volume) { Record("onSetVideoVolume", volume); }
		public static void onSetScene(int sceneId, string filename) { Record("onSetScene", sceneId, filename); }
		public static void onCustomerBgSize(int size, string json) { Record("onCustomerBgSize", size, json); }

		#endregion

		#region Export

		public static void startVideoRecord(int maxFrame)
		{
			Record("startVideoRecord", maxFrame);
			sRecording = true;
			sRecordStopped = false;
			sRecordMaxFrame = maxFrame;
			sRecordFrame = 0;
		}

		// Names the export file to the native recorder, which the game then feeds with addFramePoint.
		public static void onSetRecoredVideoInfo(string outFile, int width, int height, string audioFile, int maxFrame, bool isVr)
		{
			Record("onSetRecoredVideoInfo", outFile, width, height, audioFile, maxFrame, isVr);
			if (!string.IsNullOrEmpty(outFile))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(outFile)));
				startExport(outFile, audioFile ?? string.Empty, maxFrame);
			}
		}

		public static void addFrame(int frame)
		{
			Record("addFrame", frame);
			sRecordFrame = frame;
		}

		// Finished once every frame startVideoRecord announced has come, or the record was stopped.
		public static bool onCheckVideoFinish()
		{
			Record("onCheckVideoFinish");
			return sRecordStopped || (sRecording && sRecordFrame >= sRecordMaxFrame);
		}

		public static void stopVideoRecord(string vbginfo)
		{
			Record("stopVideoRecord", vbginfo);
			sRecording = false;
			sRecordStopped = true;
		}

		// No audio mixer: the sound (or else the music) becomes the merged file.
		public static void mergeSound(string inMusic, string inSound, string vbginfo, int maxFrame, string outSound)
		{
			Record("mergeSound", inMusic, inSound, vbginfo, maxFrame, outSound);
			sMusicFile = inMusic ?? string.Empty;
			sSoundFile = inSound ?? string.Empty;
			if (!CopyFile(inSound, outSound))
			{
				CopyFile(inMusic, outSound);
			}
		}

		public static void OnUpdateAutoSaveMusic(bool mute, string musicId)
		{
			Record("OnUpdateAutoSaveMusic", mute, musicId);
			sMute = mute;
			sMusicId = musicId ?? string.Empty;
		}

		public static void clearMusic()
		{
			Record("clearMusic");
			sMusicId = sMusicFile = sSoundFile = string.Empty;
			sMute = false;
		}

		// The music of the export (mid, me, mt, sn, ms), or nothing when the project has none.
		public static string onExportMedia(int totalframe, bool isDraft, string exportfolder)
		{
			Record("onExportMedia", totalframe, isDraft, exportfolder);
			if (sMusicId.Length + sMusicFile.Length + sSoundFile.Length == 0 && !sMute)
			{
				return string.Empty;
			}
			return JsonSerializer.Serialize(new Dictionary<string, string> {
				{ "mid", sMusicId }, { "me", sMute ? "1" : "0" }, { "mt", string.Empty }, { "sn", sSoundFile }, { "ms", sMusicFile } });
		}

		public static void onCancelVideo() { Record("onCancelVideo"); }
		public static void onExportReady(string folder) { Record("onExportReady", folder); }
		public static void OnCaptureImageFinish(string filename) { Record("OnCaptureImageFinish", filename); }
		public static void makeScreenShot(string filename) { Record("makeScreenShot", filename); }

		#endregion

		#region VR video

		public static void onPlayVRVideo(string url) { Record("onPlayVRVideo", url); }
		public static void onUpdateVRVideo() { Record("onUpdateVRVideo"); }
		public static void onStopVRVideo() { Record("onStopVRVideo"); }

		public static string onGetVideoInfo(string videoid)
		{
			Record("onGetVideoInfo", videoid);
			string info;
			return VideoInfos.TryGetValue(videoid, out info) ? info : string.Empty;
		}

		public static void onInitVrSurface(int textureId, int width, int height) { Record("onInitVrSurface", textureId, width, height); }
		public static void onGetVRList() { Record("onGetVRList"); }
		public static void onVrBack() { Record("onVrBack"); }

		#endregion

		#region Notices

		public static void OnUnity3dReady() { Record("OnUnity3dReady"); }
		public static void onResetState(bool isNeedReset, bool isVr) { Record("onResetState", isNeedReset, isVr); }
		public static void OnState(int state) { Record("OnState", state); }
		public static void OnSetRenderTarget(int textureId) { Record("OnSetRenderTarget", textureId); }
		public static void OnCmdFinish(string userData) { Record("OnCmdFinish", userData); }
		public static void onLog(string text) { Record("onLog", text); }
		public static void onFadeOut() { Record("onFadeOut"); }
		public static void onAnimationChoiceState(string json) { Record("onAnimationChoiceState", json); }
		public static void onLoadAssetbundleFailed(string asssetBundleName) { Record("onLoadAssetbundleFailed", asssetBundleName); }
		public static void onLoadResourceReady(string folder) { Record("onLoadResourceReady", folder); }
		public static void onEditorCharacterReady() { Record("onEditorCharacterReady"); }
		public static void onRemoveSticker(string stickid) { Record("onRemoveSticker", stickid); }
		public static void onChangeSticker(string jsonString) { Record("onChangeSticker", jsonString); }
		public static void onCreateSubTitle(string subText, string path) { Record("onCreateSubTitle", subText, path); }
		public static void onSetSubTitle(string subtitle) { Record("onSetSubTitle", subtitle); }
		public static void onCreateTextFile(string text, string attrib, string path) { Record("onCreateTextFile", text, attrib, path); }
		public static void onSetTextPos(string pos) { Record("onSetTextPos", pos); }
		public static void onUpdateRecordFrame(int frame) { Record("onUpdateRecordFrame", frame); }
		public static void onUpdateMaxRecordFrame(int maxFrame) { Record("onUpdateMaxRecordFrame", maxFrame); }
		public static void onGetVideoClipInfo(string videoclips) { Record("onGetVideoClipInfo", videoclips); }
		public static void onMovieClipInfo(string clipinfo) { Record("onMovieClipInfo", clipinfo); }
		public static void onGetTotalClipFrames(int frames) { Record("onGetTotalClipFrames", frames); }
		public static void onPlayClipEnd() { Record("onPlayClipEnd"); }
		public static void onLeaveEditClip() { Record("onLeaveEditClip"); }
		public static void onPlayVideoEnd(string folder) { Record("onPlayVideoEnd", folder); }
		public static void OnUpdatePlayVideoFrame(int frame, int endFrame) { Record("OnUpdatePlayVideoFrame", frame, endFrame); }
		public static void onClickPostFromTag(string tagId) { Record("onClickPostFromTag", tagId); }
		public static void onClickWebFromTag(string tagId) { Record("onClickWebFromTag", tagId); }
		public static void onUpdateTagPosition(string json) { Record("onUpdateTagPosition", json); }
		public static void onRemoveTag(string tagId) { Record("onRemoveTag", tagId); }
		public static void onTagClick(string postid, string tag) { Record("onTagClick", postid, tag); }
		public static void onTagClick(string tagId) { Record("onTagClick", tagId); }

		#endregion
	}
}
