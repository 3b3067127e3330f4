/*
 * Wraps the mobile ads library: it creates, loads, shows and disposes of one banner and one
 * interstitial ad, and its handlers only log ad events. Both ad requests are built by
 * createAdRequest with the same keywords and targeting. GameManager calls RequestInterstitial when
 * the game scene starts and later polls ShowInterstitial each frame until it reports that the ad
 * was shown. RequestInterstitial has to run before ShowInterstitial, because ShowInterstitial uses
 * the interstitial field directly.
 */
using UnityEngine;
using System;

public class GoogleMobileAdsDemoScript : MonoBehaviour {

  
    /// <summary>
    /// Null until RequestBanner runs; each call replaces the reference with a new banner.
    /// </summary>
    private GoogleMobileAds.Api.BannerView bannerView;
    private GoogleMobileAds.Api.InterstitialAd interstitial;

    /// <summary>
    /// Static, so a value written through OutputMessage is shared by every instance.
    /// </summary>
    private static string outputMessage = string.Empty;
    public static string OutputMessage {
      set { outputMessage = value; }
    }
    
  



    
  void Start() {

	}

    void OnDisable() {
        // Each ad is destroyed only if its request method ran, since otherwise the field is still
        // null.
        if (bannerView != null) {
            bannerView.Destroy();
        }
        if (interstitial != null) {
            interstitial.Destroy();
        }
    }


    public void RequestBanner()
    {
		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
        // Create a smart banner at the top of the screen.
        bannerView = new GoogleMobileAds.Api.BannerView(adUnitId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Top);
        // Register for ad events.
        bannerView.AdLoaded += HandleAdLoaded;
        // Each handler below only prints, so loading failures show up in the log and are not
        // retried.
        bannerView.AdFailedToLoad += HandleAdFailedToLoad;
        bannerView.AdOpened += HandleAdOpened;
        bannerView.AdClosing += HandleAdClosing;
        bannerView.AdClosed += HandleAdClosed;
        bannerView.AdLeftApplication += HandleAdLeftApplication;
        // Load a banner ad.
        bannerView.LoadAd(createAdRequest());
    }
    


      public void RequestInterstitial()
    {
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        // Initialize an InterstitialAd.
        interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);
         // Register for ad events.
        interstitial.AdLoaded += HandleInterstitialLoaded;
        // HandleInterstitialClosing is private but still subscribes, because a delegate can point
        // at a private method.
        interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.AdOpened += HandleInterstitialOpened;
        interstitial.AdClosing += HandleInterstitialClosing;
        interstitial.AdClosed += HandleInterstitialClosed;
        interstitial.AdLeftApplication += HandleInterstitialLeftApplication;
        // Add In-App Purchase Listener
        GoogleMobileAdsDemoHandler iapHandler = new GoogleMobileAdsDemoHandler();
        // A new handler object is made for each request and given to the ad, which holds the
        // reference.
        interstitial.SetInAppPurchaseHandler(iapHandler);
        


        // Load an interstitial ad.
        interstitial.LoadAd(createAdRequest());
        
    }

    // Returns an ad request with custom ad targeting.
    private GoogleMobileAds.Api.AdRequest createAdRequest()
    {
        // Shared by the banner and the interstitial, so any change to targeting applies to both
        // requests.
        return new GoogleMobileAds.Api.AdRequest.Builder()
            .AddKeyword("game")
            .AddKeyword("zombie")
            .SetGender(GoogleMobileAds.Api.Gender.Male)
            .TagForChildDirectedTreatment(false)
            .Build();
    }

    // Shows the interstitial ad.
	public bool ShowInterstitial(){
		Debug.Log ("trying to show");
		// Returns true only when the ad had loaded and Show was called, which is the signal
		// GameManager uses to stop retrying.
		if (interstitial.IsLoaded ()) {
			interstitial.Show ();
				return true;
		} else {
				print("Interstitial is not ready yet.");
				return false;
		}
	}

    public void HandleAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received.");

    }
     public void HandleAdFailedToLoad(object sender,GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        // The message comes from the library and tells why the banner did not load.
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        print("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }

    // Interstitial event handlers.
   
    
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received.");
        

        
    }
    

    public void HandleInterstitialFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        // Logged so that an interstitial that never loads can be told apart from one that simply
        // has not finished yet.
        print(
            "HandleInterstitialFailedToLoad event received with message: "
                             + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received");
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        print("HandleInterstitialClosing event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }
}
