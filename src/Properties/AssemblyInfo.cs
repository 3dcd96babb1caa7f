// log4net reads its configuration from the application's config file (App.config).
[assembly: log4net.Config.XmlConfigurator]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RalnoBex.Tests")]
