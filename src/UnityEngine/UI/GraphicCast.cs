using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{

/// <summary>
/// グラフィック描画しないUIレイキャスト判定用クラス
/// </summary>
public class GraphicCast : Graphic
{
	
	/// <summary>
	/// 描画のポリゴン計算をクリアして終了
	/// </summary>
	/// <param name="vh"></param>
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		// レイキャストパディングは計算する
		base.OnPopulateMesh(vh);

		// ポリゴン数ゼロ
		vh.Clear();
	}
}

} // namespace UnityEngine.UI
