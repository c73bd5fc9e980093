/*
 * Configures the AppsFlyer SDK when the manager is initialized. _Initialize stores this object in
 * the static Instance, which is also what _HasInitialized checks, and then calls _Init. _Init
 * picks an app id from the current app language and passes the key and that id to AppsFlyer.
 */
using UnityEngine;

public class AppsFlyerManager : Manager 
{
	public static AppsFlyerManager Instance {set; get;}

	private const string DEV_KEY	= "YOUR_APPSFLYER_DEV_KEY";

	protected override void _Initialize(params object[] param)
	{
		Instance = this;
		_Init();
	}
	
	protected override bool _HasInitialized()
	{
		return Instance != null;
	}

	private void _Init()
	{
		// Any language without a case below keeps this English id.
		string id = "com.example.NoticeMeSenpai";
		switch(Translator.APP_LANGUAGE)
		{
			case GameParam.Language.ENGLISH :
					id = "com.example.NoticeMeSenpai";
				break ;
			case GameParam.Language.SPANISH :
					id = "com.example.NoticeMeSenpaiES";
				break ;
			case GameParam.Language.PORTUGUESE :
					id = "com.example.NoticeMeSenpaiBP";
				break ;
			case GameParam.Language.INDONESIAN :
					id = "com.example.NoticeMeSenpaiIN";
				break ;
			case GameParam.Language.FRENCH :
					id = "com.example.NoticeMeSenpaiFR";
				break ;
			case GameParam.Language.CHINESE :
					id = "com.example.NoticeMeSenpaiTC";
				break ;
		}

		AppsFlyer.setAppsFlyerKey (DEV_KEY);
		AppsFlyer.setAppID (id);
	}
}
