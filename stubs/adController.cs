// Stand-in for the ad network's controller, not the real one: it shows nothing and counts the ads
// asked for; a rewarded video is always loaded, and showing it pays its reward at once.
using System;
using UnityEngine;

public class adController : MonoBehaviour
{
    public static adController current;

    public int adsShown = 0;
    public bool isRewardedVideoLoaded = true;

    void Awake()
    {
        current = this;
    }

    public void showAd()
    {
        adsShown++;
    }

    public void showRewardedVideo(Action onReward)
    {
        onReward();
    }
}
