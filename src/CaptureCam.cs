/*
 * Takes screenshots from one camera. Capture renders the camera once into a screen-sized render
 * texture, and a later WriteCapture copies that into a Texture2D, writes it as a PNG under the
 * persistent data path and shows it on a uGUI Image or an NGUI UITexture. WriteCapture does
 * nothing until Capture has run. Both overloads share lastScreenShot, so each new picture frees
 * the one before it. The first instance to wake in a run clears old PNG files and can write
 * Icon.png.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class CaptureCam : MonoBehaviour {
    public static CaptureCam Instance = null;
    public Camera cameraComponent = null;
    private RenderTexture rt = null;
    public bool debugFollow = false;
    private int captureWidth = 0;
    private int captureHeight = 0;

    public void Capture()
    {
        captureWidth = Screen.width;
        captureHeight = Screen.height;
        // A new texture is made each call at the screen size of that moment, with a 24-bit depth
        // buffer; the previous one is freed.
        if (rt != null) Destroy(rt);
        rt = new RenderTexture(captureWidth, captureHeight, 24);
        // 设置摄像机的渲染目标为渲染纹理
        cameraComponent.targetTexture = rt;
        // Rendering by hand into rt and then clearing the target sends the camera's drawing back
        // to the screen, while rt keeps this frame.
        cameraComponent.Render();
        cameraComponent.targetTexture = null;
    }

    private Texture2D lastScreenShot = null;
    private const float polaroidScale = 0.33f;
    public void WriteCapture(string fileName, Image polaroidRenderer)
    {
        if (rt != null)
        {
            // Uses the size recorded by Capture, not the current screen size.
            Texture2D screenShot = new Texture2D(captureWidth, captureHeight, TextureFormat.RGB24,false);
            // The previous capture's picture (and a sprite cut from it) is freed.
            if (polaroidRenderer.sprite != null && polaroidRenderer.sprite.texture == lastScreenShot) Destroy(polaroidRenderer.sprite);
            if (lastScreenShot != null) Destroy(lastScreenShot);
            lastScreenShot = screenShot;
            //激活渲染纹理读取信息
            UnityEngine.RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, captureWidth, captureHeight), 0, 0);
            //使摄像机的渲染目标返回原始位置
            cameraComponent.targetTexture = null;
            UnityEngine.RenderTexture.active = null;
            //编码为png图片
            byte[] bytes = screenShot.EncodeToPNG();
            string path = Path.Combine(Application.persistentDataPath, fileName);
            Debug.Log("CaptureCam.WriteCapture:" + fileName + " path:" + path);
            File.WriteAllBytes(path, bytes);
            //保持spriteRenderer显示图片
            screenShot.Apply();
            polaroidRenderer.sprite = Sprite.Create(screenShot, new Rect(0, 0, captureWidth, captureHeight), new Vector2(0.5f, 0.5f));
        }
    }

    public void WriteCapture(string fileName, UITexture polaroidRenderer)
    {
        if (rt != null)
        {
            Texture2D screenShot = new Texture2D(captureWidth, captureHeight, TextureFormat.RGB24, false);
            if (lastScreenShot != null) Destroy(lastScreenShot);
            lastScreenShot = screenShot;
            //激活渲染纹理读取信息
            UnityEngine.RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, captureWidth, captureHeight), 0, 0);
            //使摄像机的渲染目标返回原始位置
            cameraComponent.targetTexture = null;
            UnityEngine.RenderTexture.active = null;
            //编码为png图片
            byte[] bytes = screenShot.EncodeToPNG();
            string path = Path.Combine(Application.persistentDataPath, fileName);
            Debug.Log("CaptureCam.WriteCapture:" + fileName + " path:" + path);
            File.WriteAllBytes(path, bytes);
            //保持spriteRenderer显示图片
            screenShot.Apply();
            polaroidRenderer.mainTexture = screenShot;
        }
    }

    void Awake()
    {
        Instance = this;
        // hasInit is static, so the cleanup runs once per run even if this object wakes again;
        // Instance always points at the latest one to wake.
        if (!hasInit)
        {
            hasInit = true;
            deleteImage(Application.persistentDataPath);
            if (isUseIcon)
                initImageIcon();
        }
    }

    void initImageIcon()
    {
        byte[] bytes = iconTexture.EncodeToPNG();
        string path = Path.Combine(Application.persistentDataPath, "Icon.png");
        Debug.Log("CaptureCam.WriteCapture:Icon.png path:" + path); File.WriteAllBytes(path, bytes);
        iconTexture.Apply();
    }

    void deleteImage(string srcFolder)
    {
        FileInfo[] files = new DirectoryInfo(srcFolder).GetFiles();
        foreach (var file in files)
        {
            // Only top-level files whose extension is exactly ".png" are removed; subfolders are
            // left alone.
            if (file.Extension == ".png")
                file.Delete();
        }
    }
    protected static bool hasInit = false;
    public bool isUseIcon = false;
    public Texture2D iconTexture;
}
