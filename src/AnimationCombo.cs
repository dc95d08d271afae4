using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// コンボアニメーション
/// </summary>
public class AnimationCombo {


		/// <summary>
		/// コンボ終了コールバックデリゲートです
		/// </summary>
		public delegate void ComboEndCallback ();
		/// <summary>
		/// COMBO id range.
		/// </summary>
		private const int COMBO_ID_RANGE = 30000;


		/// <summary>
		/// 終了判定用です
		/// </summary>
		private const float TIME_OUT = 10f;


		/// <summary>
		/// オプション用
		/// </summary>
		public const int COMBO_OPTION_ID = -1;

		// コンボ ID
		private int mComboId;


		// 終了判定用変数
		private int mEnd;
		
		
		/// <summary>
		/// コンストラクタです
		/// </summary>
		public AnimationCombo ()
		{
		}
		
		
		/// <summary>
		/// コンボIDを返します
		/// </summary>
		/// <value>コンボID</value>
		public int ComboId {
				get {
						return mComboId;
				}
		}

		/// <summary>
		/// コンボアニメーションを実行します.
		/// </summary>
		/// <param name="data">データリスト</param>
		/// <param name="isComboActive">コンボを実行するかのフラグ</param>
		/// <param name="activeCharacter">アクションキャラクター</param>
		/// <param name="passiveCharacter">パッシブキャラクター</param>
		public void Execute (List<IDictionary<string,string>> data, bool isComboActive, Character activeCharacter, Character passiveCharacter)
		{	
				// This overload passes no end callback.
				Execute(data, isComboActive, activeCharacter, passiveCharacter, null);
		}
		/// <summary>
		/// コンボアニメーションを実行します.
		/// </summary>
		/// <param name="data">データリスト</param>
		/// <param name="isComboActive">コンボを実行するかのフラグ</param>
		/// <param name="activeCharacter">アクションキャラクター</param>
		/// <param name="passiveCharacter">パッシブキャラクター</param>
		/// <param name="callback">勝敗判定前に呼ばれるコールバック</param>
		public void Execute (List<IDictionary<string,string>> data, bool isComboActive, Character activeCharacter, Character passiveCharacter, ComboEndCallback callback)
		{
				
		}
		/// <summary>
		/// コンボ終了処理
		/// </summary>
		private void checkComboEnd ()
		{
				// The combo ends only when this counter reaches exactly 2, so two completions are
				// needed. A third call does not end it again.
				mEnd++;
				if (mEnd == 2) {
						ComboEnd();
				}
		}


		// コンボ終了処理
		private void ComboEnd()
		{
				
		}


		/// <summary>
		/// コンボを停止します.
		/// </summary>
		public void Stop ()
		{
				// Stop ends the combo at once, without waiting for the completion count in
				// checkComboEnd.
				ComboEnd();
		}
		
		/// <summary>
		/// キャラクターのアニメーションを行う
		/// </summary>
		/// <param name="character">キャラクター</param>
		/// <param name="animationList">アニメーションリスト</param>
		/// <param name="callback">コールバック</param>
		private int LoadAnimation(Character character, IDictionary animationList, AlarmTimer.TimeUpCallback callback)
		{
				// アニメーションを読み込み
				int animationId = ParseAnimationList(animationList, character.CharacterId);
				// Key でアニメーションが見つかったら再生
				if (animationId != 0) {
						// An animation plays only when the table has an entry for this character.
						// With 0 nothing plays, so the callback is never scheduled.
						character.PlayAnimation(animationId, callback, true);
				} else {
				}
				// The caller gets 0 back when nothing was played.
				return animationId;
		}
		/// <summary>
		/// アニメーションリストを解析します
		/// </summary>
		/// <returns>アニメーションID</returns>
		/// <param name="animationList">アニメーションリスト</param>
		/// <param name="characterId">キャラクターID</param>
		private int ParseAnimationList (IDictionary animationList, int characterId)
		{
				// Table keys are the character ID in plain decimal form, e.g. ID 12 looks up "12".
				string key = characterId.ToString ();
				int animationId = 0;
				// A missing key leaves the result at 0, which callers treat as "no animation".
				if (animationList.Contains (key)) {
						// The value must be an integer string, or int.Parse throws
						// FormatException.
						animationId = int.Parse (animationList [key].ToString ());
				}
				return animationId;
		}
}
