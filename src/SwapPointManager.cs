/*
 * Spawns a row or column of swapPointer children at whole-number positions inside the camera view
 * when the scene starts. An object at x 0 lays a horizontal row along its own y and sets
 * SwapPointDirection to 0. Failing that, an object at y 0 lays a vertical column along its own x
 * and sets it to 1, and an object on neither axis spawns nothing.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi.Nearby;
using UnityEngine;

public class SwapPointManager : MonoBehaviour
{
    [SerializeField] private GameObject swapPointer;

    public int SwapPointDirection;

    private float CamHeight;
    private float CamWidth;

    // Start is called before the first frame update
    void Start()
    {
        Vector3 leftBottom = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 rightTop = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));

        int left = (int)leftBottom.x;
        int right = (int)rightTop.x;
        
        int bottom = (int)leftBottom.y;
        int up = (int)rightTop.y;

        // With orthographicSize 5 and aspect 1.6, CamHeight is 10 and CamWidth 16, so i runs from
        // -8 to 7; a centred camera has left -8 and right 8, and the strict bounds keep -7 to 7,
        // giving 15 pointers named SwapPointer-7 to SwapPointer7.
        CamHeight = (int)(2f * Camera.main.orthographicSize);
        CamWidth = (int)(CamHeight * Camera.main.aspect);

        if(transform.position.x == 0) 
        {
            SwapPointDirection = 0;

            for (int i = ((int)CamWidth / 2) * -1; i < CamWidth / 2; i++) 
            {
                if(i > left && i < right) 
                {
                    var curSwapPointer = Instantiate(swapPointer, new Vector3(i, transform.position.y, 0), Quaternion.identity, transform); 
                    curSwapPointer.gameObject.name = "SwapPointer" + i.ToString();
                }
            }
        }
        else if (transform.position.y == 0) 
        {
            SwapPointDirection = 1;

            for (int i = ((int)CamHeight / 2) * -1; i < CamHeight / 2; i++) 
            {
                if(i > bottom && i < up) 
                {
                    var curSwapPointer = Instantiate(swapPointer, new Vector3(transform.position.x, i, 0), Quaternion.identity, transform); 
                    curSwapPointer.gameObject.name = "SwapPointer" + i.ToString();
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
