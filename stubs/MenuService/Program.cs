// Stand-in do Menu Service do Pede+ (o hub na nuvem não pode ser usado aqui): um hub SignalR em 127.0.0.1.
// Ao conectar envia GetConnected(connectionId) e registra a empresa que responde AcknowledgeCompanyService(id).
// Um pedido do cliente chega por HTTP (POST /companies/{id}/{action}, corpo { "payload": ..., "password": ... }),
// é enviado à empresa como action(payload, requestId, password) e a resposta da empresa para esse requestId
// (SendNotification, SendOpenTable, SendOrderCheck, SendOrderCheckCompositionItems) é a resposta HTTP.
// POST /notification envia GetNotification a todos; GET /companies lista as empresas conectadas.
using Microsoft.AspNetCore.SignalR;
using System.Collections.Concurrent;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSignalR();
builder.Services.AddSingleton<Empresas>();
var app = builder.Build();

app.MapHub<MenuHub>("/menuservice");

app.MapGet("/companies", (Empresas empresas) => empresas.Conexoes.Keys.OrderBy(id => id));

app.MapPost("/companies/{id:int}/{action}", async (int id, string action, JsonElement corpo, Empresas empresas, IHubContext<MenuHub> hub) =>
{
    if (!empresas.Conexoes.TryGetValue(id, out string conexao))
        return Results.NotFound(new { error = "Empresa " + id + " não conectada" });

    string requestId = Guid.NewGuid().ToString("N");
    var resposta = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
    empresas.Pendentes[requestId] = resposta;

    JsonElement payload = corpo.GetProperty("payload");
    object[] argumentos = corpo.TryGetProperty("password", out JsonElement senha)
        ? new object[] { payload, requestId, senha.GetString() }
        : new object[] { payload, requestId };

    await hub.Clients.Client(conexao).SendCoreAsync(action, argumentos);
    Task concluida = await Task.WhenAny(resposta.Task, Task.Delay(TimeSpan.FromSeconds(30)));
    empresas.Pendentes.TryRemove(requestId, out _);

    return concluida == resposta.Task ? Results.Json(resposta.Task.Result) : Results.StatusCode(504);
});

app.MapPost("/notification", async (JsonElement notificacao, IHubContext<MenuHub> hub) =>
{
    await hub.Clients.All.SendAsync("GetNotification", notificacao);
    return Results.Ok();
});

app.Run();

class Empresas
{
    public ConcurrentDictionary<int, string> Conexoes { get; } = new();
    public ConcurrentDictionary<string, TaskCompletionSource<JsonElement>> Pendentes { get; } = new();

    public void Responder(string requestId, JsonElement conteudo)
    {
        if (Pendentes.TryGetValue(requestId, out var resposta))
            resposta.TrySetResult(conteudo.Clone());
    }
}

class MenuHub : Hub
{
    private readonly Empresas empresas;

    public MenuHub(Empresas empresas)
    {
        this.empresas = empresas;
    }

    public override async Task OnConnectedAsync()
    {
        await Clients.Caller.SendAsync("GetConnected", Context.ConnectionId);
    }

    public override Task OnDisconnectedAsync(Exception exception)
    {
        foreach (var empresa in empresas.Conexoes.Where(e => e.Value == Context.ConnectionId))
            empresas.Conexoes.TryRemove(empresa.Key, out _);
        return Task.CompletedTask;
    }

    public void AcknowledgeCompanyService(int idEmpresa) => empresas.Conexoes[idEmpresa] = Context.ConnectionId;

    public void SendNotification(JsonElement notificacao, string requestId) => empresas.Responder(requestId, notificacao);

    public void SendOpenTable(JsonElement mesa, string requestId) => empresas.Responder(requestId, mesa);

    public void SendOrderCheck(JsonElement mesa, string requestId) => empresas.Responder(requestId, mesa);

    public void SendOrderCheckCompositionItems(JsonElement produtos, string requestId) => empresas.Responder(requestId, produtos);
}
