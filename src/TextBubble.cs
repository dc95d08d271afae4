using UnityEngine;

/// <summary>
/// テキスト吹出し.
/// </summary>
public class TextBubble : MonoBehaviour {
	/// <summary>
	/// 吹き出しのパス
	/// </summary>
	public string ImagePath = string.Empty;

	/// <summary>
	/// ユーザのid
	/// </summary>
	public string userId = string.Empty;
	
	/// <summary>
	/// Close this instance.そのプレイヤーの吹き出しを消す
	/// </summary>
	public void Close ()
	{

		Destroy (this.gameObject);
	}

	/// <summary>
	/// テキスト吹出しをロードします.
	/// </summary>
	/// <param name="textImage">Text image path.</param>
	public void LoadTextImage (string textImage){
		// The path is recorded before the load starts, whether or not the load succeeds.
		ImagePath = textImage;

		ResourceManager resourceManager = FrameworkManager.Instance.mResourceManager;
		resourceManager.LoadTexture (textImage, delegate(bool isSuccess, Texture texture, object userData) {
			if (isSuccess) {
				// A child named "TextBoard" with a renderer is required. FindChild returns null
				// without one, and the next access throws.
				this.gameObject.transform.FindChild ("TextBoard").gameObject.renderer.material.SetTexture ("_MainTex", texture);
			}
		}, null);
	}

	void Start () {

	}
}
