/*
 * Stores build metadata as an asset; FullVersion joins version, major and minor with dots, so 1, 4
 * and 2 give "1.4.2".
 */
using UnityEngine;

[System.Serializable]
public class BuildVersion : ScriptableObject {

    public string productName;
    public int version;
    public int major;
    public int minor;
    public string description;
    public string FullVersion { get { return 
                version.ToString() + "."
                + major.ToString() + "."
                + minor.ToString();
        }
    }
   
}
