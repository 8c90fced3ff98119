/*
 * Shows a loading bar while scene index 1 loads in the background. Activation is held until the
 * bar is full and at least 2.5 seconds have passed since Start, counted in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    public Image progressBar;

    private float time;
    private AsyncOperation m_AsyncOperation;

    private void Start()
    {
        StartCoroutine(LoadMainScene());

        Main.InitAds();
    }

    private IEnumerator LoadMainScene()
    {
        this.m_AsyncOperation = SceneManager.LoadSceneAsync(1);
        // With activation held, load progress stops short of 1, so the loop only waits for 0.8.
        this.m_AsyncOperation.allowSceneActivation = false;

        var size = progressBar.GetComponent<RectTransform>().sizeDelta;
        while (m_AsyncOperation.progress < 0.8f)
        {
            // Bar width scales to 922 at full progress; for example, progress 0.5 gives 461.
            size.x = 922 * m_AsyncOperation.progress;
            progressBar.GetComponent<RectTransform>().sizeDelta = size;
            yield return null;
        }

        size.x = 922 * 0.80f;
        progressBar.GetComponent<RectTransform>().sizeDelta = size;

        yield return new WaitForSeconds(1.0f);
        size.x = 922;
        progressBar.GetComponent<RectTransform>().sizeDelta = size;

        while (time < 2.5f)
        {
            yield return null;
        }

        this.m_AsyncOperation.allowSceneActivation = true;
    }

    private void Update()
    {
        time += Time.deltaTime;
    }
}
