/*
 * Registers every service as a singleton and starts the web host. AipSettings comes from a factory
 * that waits synchronously on LoadAipConfig, and AipFileService takes the registered Serilog
 * Logger and those settings.
 */
using Aip.Service.Aip.Serivces;
using Aip.Service.Configurations;
using Aip.Service.Infrastructures;
using Aip.Service.Repositories;
using Aip.Service.Services;
using Aip.Service.Services.Interfaces;
using Serilog;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllers();
builder.Services.AddSingleton<IDatabaseFactory, DatabaseFactory>();
builder.Services.AddSingleton<IAipDbRepository, AipDbRepository>();
// Registered under its return type AipSettings; the factory runs on first resolve and blocks on
// the database query.
builder.Services.AddSingleton(services => services.GetRequiredService<IAipDbRepository>().LoadAipConfig().GetAwaiter().GetResult());
// Registered as the concrete Serilog Logger, the type that AipFileService's constructor asks for.
builder.Services.AddSingleton(new LoggerConfiguration().WriteTo.Console().CreateLogger());
builder.Services.AddSingleton<AipFileService>();
builder.Services.AddSingleton<IApiConfigService, AipConfigService>();
builder.Services.AddSingleton<IApiAipService, ApiAipService>();
builder.Services.AddSingleton<IApiStreamService, ApiStreamService>();
builder.Services.AddSingleton<IApiFileService, ApiFileService>();
builder.Services.AddSingleton<IApiDbService, ApiDbService>();
builder.Services.AddSingleton<IApiAuthService, ApiAuthService>();

var app = builder.Build();

// The settings are loaded once, and the API keys, at start.
app.Services.GetRequiredService<AipSettings>();
app.Services.GetRequiredService<IApiAuthService>().LoadAuthInformation();

app.MapControllers();
app.Run();

public partial class Program
{
}
