// Stand-in for the in-app web view: shows or hides the page, printing its address with the query built from getdatas.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NGUIWebview : MonoBehaviour
{
    // The page's path on the game's server, whose address is a setting (DataTransmission.ServerUrl).
    [SerializeField] private string url = "/hint";

    public List<GetDataObj> getdatas = new List<GetDataObj>();
    private bool visible = false;

    public class GetDataObj
    {
        public ActTransmission.GetData data;

        public GetDataObj(ActTransmission.GetData data)
        {
            this.data = data;
        }
    }

    public bool ViewStat { get { return visible; } }

    public void Init()
    {
        visible = false;
    }

    public void Show()
    {
        visible = true;
        string query = string.Join("&", getdatas.Select(d => d.data.key + "=" + Uri.EscapeDataString(d.data.value ?? "")));
        Console.Out.WriteLine("[webview] show " + ActTransmission.DataTransmission.ServerUrl + url + (query.Length > 0 ? "?" + query : ""));
    }

    public void Hide()
    {
        visible = false;
        Console.Out.WriteLine("[webview] hide");
    }
}
