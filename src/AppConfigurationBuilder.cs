/*
 * Turns the command line into an AppConfiguration. A passed link is parsed by the injected reader,
 * and a localhost link gets an UncheckedLinkOpener instead of the HTTP one.
 */
using RalnoBex.Services;
using System;

namespace RalnoBex
{
	public class AppConfigurationBuilder
	{
		private readonly IEuzParametersReader paramsReader;

		public AppConfigurationBuilder(IEuzParametersReader paramsReader)
		{
			this.paramsReader = paramsReader;
		}

		public AppConfiguration Build(string[] args)
		{
			AppConfiguration appConfig = new AppConfiguration();

			// With the arrays Program passes, entry 0 is the program path, so a link needs at
			// least two entries.
			if (args != null && args.Length > 1)
			{
				string strParams = Environment.GetCommandLineArgs()[1];
				EuzParameters eUzParameters = paramsReader.ReadLink(strParams);

				LinkOpener linkOpener = eUzParameters.IsLocalhost ?
					(LinkOpener)new UncheckedLinkOpener() : new HttpLinkOpener();

				appConfig.Parameters = eUzParameters;
				appConfig.LinkOpener = linkOpener;
			}
			else
			{
				appConfig.LinkOpener = new HttpLinkOpener();
			}


			return appConfig;
		}
	}
}
