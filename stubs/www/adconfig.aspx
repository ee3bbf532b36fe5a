<!-- Stand-in for the maker's ad server: the ad config that AdsManager.DownloadConfig fetches. -->
<Ads Enabled="True" InGameBanner="False" Delay="1" InterstitialDelay="20" InterstitialSpan="1" RoomPlayers="10">
  <Admob Pubid="pub-0000000000000000" Currency="banner-unit,interstitial-unit" Banner="100" Interstitial="100" />
</Ads>
