/*
 * A boot screen that caps the frame rate and may lower the screen resolution, then loads MainScene
 * asynchronously while driving a FairyGUI progress bar. Awake fits a 648x1404 design size to the
 * device aspect ratio, and applies it only when the fitted width is below the device's pixel
 * width. Start finds the child named progress and runs the loading coroutine, which feeds that bar
 * each frame.
 */
using System;
using System.Collections;
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = System.Object;

public class loadController : MonoBehaviour
{
    GProgressBar _progress;
    private int scaleWidth = 0,scaleHeight = 0;
    private void Awake()
    {
        Application.targetFrameRate = 40;
        if (this.scaleWidth == 0 && this.scaleHeight == 0)
        {
            int width = Screen.currentResolution.width;
            int height = Screen.currentResolution.height;
            
            int designW = 648;
            int designH = 1404;
            
	        float ratioTarget = (float)designW / (float)designH;
	        float ratioUI     = (float)width / (float)height;
	        // For a wider screen the width grows, and for a taller one the height grows. For
	        // example, 1080x1920 gives ratioUI 0.5625 against about 0.4615, so designW =
	        // floor(1404 * 0.5625) = 789; 789 / 1080 < 1, so 789x1404 is used.
	        if (ratioTarget < ratioUI)
	        {
		        designW = Mathf.FloorToInt(designH * ratioUI);
	        }
	        else if (ratioTarget > ratioUI)
	        {
		        designH = Mathf.FloorToInt(designW / ratioUI);
	        }
            
	        float rate = (float)designW / (float)width;
            if (rate < 1)
            {
                this.scaleWidth = designW;
                this.scaleHeight = designH;
            }
        }

        if (this.scaleWidth > 0 && this.scaleHeight > 0)
        {
            // Flips the width's parity: even widths gain 1 and odd widths lose 1, so the example
            // 789 becomes 788 before SetResolution.
            if (this.scaleWidth % 2 == 0)
            {
                this.scaleWidth = this.scaleWidth + 1;
            }
            else
            {
                this.scaleWidth = this.scaleWidth - 1;
            }
            Screen.SetResolution(this.scaleWidth, this.scaleHeight, true);
        }
        
        Debug.Log("分辨率  => "+this.scaleWidth+"  "+this.scaleHeight);
    }

    private void Start()
    {
        _progress = GetComponent<UIPanel>().ui.GetChild("progress").asProgress;
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        //先返回一帧、实现进度条效果
        yield return null;
        AsyncOperation async = SceneManager.LoadSceneAsync("MainScene");
        async.allowSceneActivation = false;
        Debug.Log("Pro :" + async.progress);
        while (async.isDone == false)
        {
            //本身progress达到0.9时趋近加载完成，unity做了数值上限处理，满进度时是1
            _progress.value = async.progress * 100;
            // While activation is held, Unity's progress stops at 0.9 and isDone stays false.
            // Allowing activation here lets the scene switch and ends the loop.
            if (async.progress >= 0.9f)
            {
                async.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
