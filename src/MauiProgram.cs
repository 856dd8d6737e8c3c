/*
 * Builds the MAUI app with App as its root and registers three bundled font files, each under the
 * alias that FontFamily settings use to refer to it.
 */
using Microsoft.Extensions.Logging;

namespace AnesthesiaCrossPlatform;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                fonts.AddFont("Font Awesome 6 Free-Solid-900.otf", "FontAwesomeIconFonts");
            });

		return builder.Build();
	}
}
