// Stand-in for the ad service (UnityEngine.Advertisements): Show reports the result the stand-in
// holds, Finished unless a test sets another, to the options' callback at once.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static ShowResult result = ShowResult.Finished;
		public static void Show(string zoneId, ShowOptions options) => options.resultCallback?.Invoke(result);
	}
}
