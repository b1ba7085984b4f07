using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text is set only once, in Start; later score changes aren't shown.
/// </summary>
public class BonusTxt : MonoBehaviour
{
    //スコア
    public int score;

    //表示テキスト
    [SerializeField]
    private Text txt;

    //親オブジェクト
    [SerializeField]
    private Transform parent;

    // Start is called before the first frame update
    void Start()
    {
        //+スコアを表示
        txt.text = "+" + score.ToString();

        //親オブジェクトに設定
        transform.parent = parent;
    }

    //オブジェクト削除
    public void Destory()
    {
        // Unity removes the object at the end of the current frame.
        Destroy(gameObject);
    }
}
