// Stand-in of the remote servers the app talks to: serves the files of a data folder (the config
// paste and the channel lists), answers /auth.php in the format Atualiza.WMSAuth reads, and plays
// streams whose wmsAuthSign is the one Configurar.BuildProtectedURLWithValidity builds.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

public static class Servidor
{
    const string Senha = "WMS_AUTH_PASSWORD";
    const string Formato = "M/d/yyyy h:mm:ss tt";
    const string Chave = "chave";

    /// <summary>validade: the minutes a signature stays valid.</summary>
    public static WebApplication Criar(string[] args, string pasta, int validade = 20)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        pasta = Path.GetFullPath(pasta);

        app.MapGet("/auth.php", (HttpContext c) =>
        {
            var texto = $"{DateTime.UtcNow.ToString(Formato, CultureInfo.InvariantCulture)}|{c.Request.Host}|{Ip(c)}|{validade}|{Chave}";
            return Base64(Base64(texto));
        });

        app.MapFallback("/{**caminho}", async c =>
        {
            string assinatura = c.Request.Query["wmsAuthSign"];
            if (!string.IsNullOrEmpty(assinatura))
            {
                if (!Valida(assinatura, Ip(c)))
                {
                    c.Response.StatusCode = 403;
                    return;
                }
                c.Response.ContentType = "application/vnd.apple.mpegurl";
                await c.Response.WriteAsync("#EXTM3U\n#EXT-X-TARGETDURATION:10\n#EXTINF:10,\nsegment0.ts\n");
                return;
            }
            var arquivo = Path.GetFullPath(Path.Combine(pasta, c.Request.Path.Value.TrimStart('/')));
            if (!arquivo.StartsWith(pasta) || !File.Exists(arquivo))
            {
                c.Response.StatusCode = 404;
                return;
            }
            c.Response.ContentType = "application/json; charset=utf-8";
            await c.Response.SendFileAsync(arquivo);
        });
        return app;
    }

    static string Ip(HttpContext c) => c.Connection.RemoteIpAddress.MapToIPv4().ToString();

    static string Base64(string texto) => Convert.ToBase64String(Encoding.UTF8.GetBytes(texto));

    /// <summary>The hash of ip + password + server time + valid minutes must match, and the time must still be valid.</summary>
    static bool Valida(string assinatura, string ip)
    {
        try
        {
            var campos = Encoding.UTF8.GetString(Convert.FromBase64String(assinatura)).Split('&')
                .Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
            var hora = campos["server_time"];
            var minutos = int.Parse(campos["validminutes"]);
            var hash = Convert.ToBase64String(MD5.HashData(Encoding.Latin1.GetBytes(ip + Senha + hora + minutos)));
            var emitida = DateTime.ParseExact(hora, Formato, CultureInfo.InvariantCulture);
            return hash == campos["hash_value"] && emitida.AddMinutes(minutos) >= DateTime.UtcNow;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
