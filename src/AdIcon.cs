/*
 * Shows a cross-promotion icon on a child object named "Ad", picking apps from appNames in turn,
 * and opens the linked URL when the icon is tapped. LoadAd throttles loads for all instances.
 * LoadIconAd then does one of two things. If this app was last fetched 30 or more minutes ago, it
 * downloads a fresh XML description and icon image. Otherwise it reuses the image file and URL
 * cached in persistent storage and PlayerPrefs. A tap seen in Update destroys the whole icon
 * object.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;

public class AdIcon : MonoBehaviour
{
    public string[] appNames;
    string urlGo;
    int rotator;
    /// <summary>
    /// Static, so the four-minute gate in LoadAd is shared by every AdIcon instance; a first call
    /// passes as soon as the clock has moved past class load time.
    /// </summary>
    static System.DateTime nextIconShown = System.DateTime.Now;

    void Start()
    {
        // Random start in 0..8 so sessions begin with different apps; LoadIconAd reduces it modulo
        // appNames.Length.
        rotator = Random.Range(0, 9);
    }

    public void LoadAd()
    {
        if(System.DateTime.Now > nextIconShown)
        {
            // The gate is moved forward before the coroutine runs, so a load that later fails
            // still blocks the next one for four minutes.
            nextIconShown = System.DateTime.Now.AddMinutes(4);
            StartCoroutine(LoadIconAd());
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Only colliders on direct children of this object count as a tap on the icon.
                if (hit.transform.parent != null && hit.transform.parent.Equals(transform))
                {
                    // Destroy takes effect at the end of the frame, so the URL call below still
                    // runs.
                    Destroy(gameObject);
                    Application.OpenURL(urlGo);
                }
            }
        }
    }

    IEnumerator LoadIconAd()
    {
        yield return new WaitForSeconds(2f);
        
        // appNames must be non-empty; e.g. with three names and rotator 7 this picks index 1, and
        // the next load picks index 2.
        string appName = appNames[rotator % appNames.Length];
        rotator++;

        // The stored value is DateTime ticks; the default "0" gives the minimum date, so an app
        // never fetched counts as stale.
        System.DateTime lastShown = new System.DateTime(long.Parse(PlayerPrefs.GetString("IconAd_" + appName, "0")));
        System.DateTime currentTime = System.DateTime.Now;
        System.TimeSpan span = currentTime - lastShown;
        string fileName = Application.persistentDataPath+"/iconad_"+appName+".dat";

        if (span.TotalMinutes >= 30)
        {
            // The fetch time is recorded and the old text, URL and image are discarded before
            // downloading, so if the download fails nothing is shown for this app until 30 minutes
            // have passed.
            PlayerPrefs.SetString("IconAd_" + appName, currentTime.Ticks.ToString());
            PlayerPrefs.DeleteKey("IconAdText_" + appName);
            PlayerPrefs.DeleteKey("IconAdUrl_" + appName);

            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            WWW www = new WWW("https://mivalix.com/iconad.aspx?app=" + appName);
            yield return www;
            if (www.error == null)
            {
                string data = www.text;
                XmlDocument doc = new XmlDocument();
                // Stops the parser from fetching external resources named in the response.
                doc.XmlResolver = null;
                bool isOk = false;
                try
                {
                    doc.LoadXml(data);
                    isOk = true;
                }
                catch
                {
                    
                }
                if (isOk)
                {
                    // The root element must carry icon, name and android_url attributes; a missing
                    // one throws here, outside the try, and ends the coroutine.
                    string icon  = doc.DocumentElement.Attributes["icon"].Value;
                    string name = doc.DocumentElement.Attributes["name"].Value;
                    PlayerPrefs.SetString("IconAdText_" + appName, name);
                    string url = doc.DocumentElement.Attributes["android_url"].Value;
                    urlGo = url;
                    PlayerPrefs.SetString("IconAdUrl_" + appName, url);
                    www.Dispose();
                    www = new WWW(icon);
                    yield return www;
                    if (www.error == null)
                    {
                        try
                        {
                            // LoadImage replaces the 512x512 size with the image's own dimensions;
                            // the bytes go to the cache file only after the texture is applied and
                            // shown.
                            Texture2D tex = new Texture2D(512, 512, TextureFormat.RGB24, false);
                            tex.wrapMode = TextureWrapMode.Clamp;
                            byte[] bytes = www.bytes;
                            tex.LoadImage(bytes);
                            tex.Apply();
                            transform.FindChild("Ad").renderer.material.mainTexture = tex;
                            transform.FindChild("Ad").gameObject.SetActive(true);
                            File.WriteAllBytes(fileName, bytes);
                        }
                        catch
                        {
                            
                        }
                    }
                }
            }
            www.Dispose();
        }
        else
        {
            if (File.Exists(fileName))
            {
                try
                {
                    byte[] bytes = File.ReadAllBytes(fileName);
                    if (bytes != null)
                    {
                        Texture2D tex = new Texture2D(512, 512, TextureFormat.RGB24, false);
                        tex.wrapMode = TextureWrapMode.Clamp;
                        tex.LoadImage(bytes);
                        tex.Apply();
                        transform.FindChild("Ad").renderer.material.mainTexture = tex;
                        // Restores the tap target saved with the cached image, or an empty string
                        // if none was stored.
                        urlGo = PlayerPrefs.GetString("IconAdUrl_" + appName, string.Empty);
                        transform.FindChild("Ad").gameObject.SetActive(true);
                    }
                }
                catch
                {
                    
                }
            }
        }
    }
}
