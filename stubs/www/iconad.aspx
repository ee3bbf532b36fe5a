<!-- Stand-in for the maker's ad server: the icon ad that AdIcon.LoadIconAd fetches. -->
<IconAd icon="https://localhost/icon.png" name="Another game" android_url="market://details?id=example.another.game" />
