using UnityEngine;

/// <summary>
/// AudioPlayer
/// </summary>
[AddComponentMenu("")]
public class AudioPlayer : MonoBehaviour
{
	/// <summary>
	/// パス
	/// </summary>
	private const string PATH = "Sounds/";
	/// <summary>
	/// ボリューム値
	/// </summary>
	private const float VOLUME = 1.0f;
	
	/// <summary>
	/// AudioSource
	/// </summary>
	private AudioSource mAudioSource;
	/// <summary>
	/// ループフラグ
	/// </summary>
	private bool mIsLoop;
	
	/// <summary>
	/// 起動
	/// </summary>
	private void Awake ()
	{
		// The source is created in Awake so that it exists before any PlayAudio call.
		mAudioSource = gameObject.AddComponent <AudioSource> ();
		mAudioSource.priority     = 128;
		mAudioSource.volume       = VOLUME;
		mAudioSource.dopplerLevel = 0.0f;
		mAudioSource.rolloffMode  = AudioRolloffMode.Logarithmic;
	}
	
	/// <summary>
	/// オーディオを再生開始
	/// </summary>
	/// <param name="audioName">オーディオ名</param>
	/// <param name="isLoop">ループフラグ</param>
	public void PlayAudio (string audioName, bool isLoop)
	{
		// The loop flag is kept because loading finishes later in a callback. A second PlayAudio
		// before the first load completes overwrites it.
		mIsLoop = isLoop;
		
		FrameworkManager.Instance.mResourceManager.LoadAudio (PATH + audioName, OnLoadAudioSucceed);
	}
	
	/// <summary>
	/// オーディオの読み込みが終わったときに呼ばれます。
	/// </summary>
	/// <param name="clip">Clip.</param>
	void OnLoadAudioSucceed(bool isSuccess, AudioClip clip){
		// A failed load leaves the current clip and playback untouched.
		if (!isSuccess) {
			return;
		}
		
		mAudioSource.clip = clip;
		mAudioSource.loop = mIsLoop;
		mAudioSource.Play ();
	}
	
	/// <summary>
	/// オーディオの再生を停止させる
	/// </summary>
	public void Stop ()
	{
		// This guard covers a Stop call made before Awake has created the source.
		if (mAudioSource != null) {
			mAudioSource.Stop ();
		}
	}
}
