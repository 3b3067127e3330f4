using GoogleMobileAds.Api;

/*	the in-app purchase handler given to the interstitial */
public class GoogleMobileAdsDemoHandler : IInAppPurchaseHandler {

}
