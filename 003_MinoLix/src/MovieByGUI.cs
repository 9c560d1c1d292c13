/*
 * Quits when launched without a command-line argument beyond the program path. Otherwise it loads
 * EmptyScene asynchronously after one second.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;
using UnityEngine.SceneManagement;
using System;

public class MovieByGUI : MonoBehaviour
{

    void Start()
    {

        string[] args = Environment.GetCommandLineArgs();
        if (args == null || args.Length < 2)
        {
            Application.Quit();
        }

        StartCoroutine(LoadEmptyScene());
    }

    IEnumerator LoadEmptyScene()
    {

        yield   return   new   WaitForSeconds(1);
        yield   return   SceneManager.LoadSceneAsync("EmptyScene");
    }
}
