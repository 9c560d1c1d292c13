/*
 * Shows a splash image loaded from the streaming assets folder. It falls back to a sprite assigned
 * in the inspector when the path is empty or loading reports an error.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.Core.IO;
using System.IO;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System.Collections.Generic;


public class SplashLoad : MonoBehaviour
{
    [SerializeField]
    private Image m_Splash;
    [SerializeField] private Sprite m_SpriteSplash;

    void Start()
    {
        LoadTexture();
    }

    void Update()
    {
    }


    private void LoadTexture()
    {
        string path = PathHelper.GetStreamAssetPath("Textures/Splash/splash.png");
        StartCoroutine(WWWLoadFile(path));
    }

    System.Collections.IEnumerator WWWLoadFile(string path)
    {
        if(!string.IsNullOrEmpty(path)) {
            // The path is turned into a file URI before the loader requests it.
            path = string.Format("file://{0}",path);
            UriLoader file = new UriLoader(path);
            yield return file;
            if (string.IsNullOrEmpty(file.error))
            {
                // The sprite covers the whole texture, with its pivot at the centre.
                m_Splash.sprite = Sprite.Create(file.texture, new Rect(0,0, file.texture.width, file.texture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                m_Splash.sprite = m_SpriteSplash;
                Debug.Log("图片加载ERROR! 所以加载了默认图");
            }
        }
        else {
            m_Splash.sprite = m_SpriteSplash;
            Debug.Log("图片路径不存在! 所以加载了默认图");
        }
    }


}
