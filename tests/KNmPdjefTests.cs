/*
 * Runs xUnit tests of KNmPdjef against two AppServerHost instances opened in this process on free
 * loopback ports: one allows 60 idle seconds and the other only 1, so sleeping past the limit
 * makes that server abort the session. The static constructor sends console output to a
 * synchronized StringWriter, so tests can check the line the server prints for each call. Tests
 * get clients from Connected, which only sets the server, or Connect, which also logs in and
 * asserts success. Dispose then releases every client the test made. Each host's provider lists
 * and login counter are shared by all tests that use that host.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using KNmPdjefBD;
using Xunit;

public class KNmPdjefTests : IDisposable
{
    /// <summary>
    /// Every client made by Connected is recorded here, so Dispose releases it even when an
    /// assertion fails partway through a test.
    /// </summary>
    readonly System.Collections.Generic.List<KNmPdjef> clients = new System.Collections.Generic.List<KNmPdjef>();
    /// <summary>
    /// The server's Call writes one line per operation with Console.WriteLine, and those lines
    /// collect here for the Contains assertions.
    /// </summary>
    static readonly StringWriter ServerOutput = new StringWriter();
    /// <summary>
    /// Both ports are picked once, when the type initializes, and stay fixed for every test.
    /// </summary>
    static readonly int Port = FreePort(), IdlePort = FreePort();
    static readonly AppServerHost Server, IdleServer;

    static KNmPdjefTests()
    {
        // Synchronized because service operations run on WCF threads while tests read the buffer
        // from their own threads.
        Console.SetOut(TextWriter.Synchronized(ServerOutput));
        Server = AppServerHost.Open(Port, 60);
        // A 1-second limit means PastIdleLimit's 1.5-second sleep is enough to make the next call
        // on this host find its session idle.
        IdleServer = AppServerHost.Open(IdlePort, 1);
    }

    static int FreePort()
    {
        // Port 0 lets the operating system choose a free port, which is read back and then
        // released so the host can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The server holds a limited number of sessions, so each test releases its clients.
    public void Dispose()
    {
        clients.ForEach(client => client.Dispose());
    }

    /// <summary>
    /// Creates a client, registers it for Dispose and points it at localhost on the given port
    /// without logging in.
    /// </summary>
    KNmPdjef Connected(int port)
    {
        var client = new KNmPdjef();
        clients.Add(client);
        client.Set_Appserver("localhost", port.ToString());
        return client;
    }

    /// <summary>
    /// A login with both a user and a password makes the stub return 0 and increment its Logins
    /// counter.
    /// </summary>
    KNmPdjef Connect(int port)
    {
        var client = Connected(port);
        object dataOut;
        string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        return client;
    }

    /// <summary>
    /// 1500 ms exceeds IdleServer's 1-second limit but not Server's 60 seconds, so it only affects
    /// sessions on IdlePort.
    /// </summary>
    static void PastIdleLimit()
    {
        Thread.Sleep(1500);
    }

    [Fact]
    public void ProgramLoginAcceptsRefusesAndReportsADroppedSession()
    {
        var client = Connected(Port);
        object dataOut;
        string error;
        // An empty second element fails the stub's password check, so it returns 1 with that
        // message.
        Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
        Assert.Equal("The password is missing", error);
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        Assert.Equal("ana", ((object[])dataOut)[0]);
        Assert.Equal("", error);

        // After the sleep, the server aborts this session on the next call, and the test expects
        // ProgramLogin to report this through return code 1, dataOut 0 and a non-empty error
        // rather than by throwing.
        client = Connect(IdlePort);
        PastIdleLimit();
        Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void MidasProviderWritesAndReads()
    {
        var client = Connect(Port);
        // prms starts as the scalar 5, and the server log is expected to show it as [5], a
        // one-element array, and to return it as "".
        object ownerData = "", prms = 5;
        int errors, recsOut;
        // The stub returns null, and the client is expected to turn that into DBNull.Value.
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("ventas", new byte[] { 1, 2 }, 0, out errors, ref ownerData));
        client.AS_ApplyUpdates("ventas", new byte[] { 3 }, 0, out errors, ref ownerData);
        Assert.Equal(0, errors);

        // The two deltas are appended in order, so {1,2} plus {3} gives {1,2,3}. Count -1 takes
        // all records, so RecsOut is 2.
        Assert.Equal(new byte[] { 1, 2, 3 }, client.AS_GetRecords("ventas", -1, out recsOut, 0, null, ref prms, ref ownerData));
        Assert.Equal(2, recsOut);
        Assert.Equal("", prms);
        // The empty field after 0 means CommandText reached the server as a value that prints
        // empty, because Show would print a null as "null".
        Assert.Contains("AS_GetRecords(ventas, -1, 0, , [5], )", ServerOutput.ToString());

        // The stub's AS_GetParams returns how many deltas the provider holds, which is 2 here.
        Assert.Equal(2, client.AS_GetParams("ventas", ref ownerData));
        Assert.Equal("fila", client.AS_RowRequest("ventas", "fila", 0, ref ownerData));
        Assert.Equal("a,b", client.AS_DataRequest("ventas", new object[] { "a", "b" }));
        // DBNull for Data is expected to reach the server as data whose comma join is empty.
        Assert.Equal("", client.AS_DataRequest("ventas", DBNull.Value));
        // Other tests may add providers on the shared host, so the test checks membership rather
        // than the whole list.
        Assert.Contains("ventas", ((string)client.AS_GetProviderNames()).Split(','));
        client.AS_Execute("ventas", "DELETE FROM ventas", ref prms, ref ownerData);
        Assert.Contains("AS_Execute(ventas, DELETE FROM ventas", ServerOutput.ToString());
    }

    [Fact]
    public void AsDataRequestWithDataOfAnotherTypeThrowsInvalidCast()
    {
        Assert.Throws<InvalidCastException>(() => Connect(Port).AS_DataRequest("ventas", "a"));
    }

    [Fact]
    public void ServiceErrorBecomesComExceptionWithoutLoggingInAgain()
    {
        var client = Connect(Port);
        object ownerData = "";
        // The counter is read after Connect's login. If it is unchanged after the fault, the
        // client did not log in again for a service error.
        int logins = Server.Logins;
        var error = Assert.Throws<COMException>(() => client.AS_GetParams("nada", ref ownerData));
        Assert.Contains("Provider nada is not held", error.Message);
        Assert.Equal(logins, Server.Logins);
    }

    [Fact]
    public void GenericAnswersForTheAssignedCompany()
    {
        var client = Connect(Port);
        // The stub stores the company in this session's instance, and Generic puts it first. {"x"}
        // becomes {"07","x"}, and the call returns the input length, 1.
        client.AsignaEmpresa(new object[] { "07" });
        object dataOut;
        Assert.Equal(1, client.Generic(new object[] { "x" }, out dataOut));
        Assert.Equal(new object[] { "07", "x" }, dataOut);
    }

    [Fact]
    public void BuscarFechaServidorReturnsTheServersTime()
    {
        Assert.True(Math.Abs((Connect(Port).BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
    }

    [Fact]
    public void ActualizarSalidasReachesTheServer()
    {
        Connect(Port).ActualizarSalidas("NM042");
        Assert.Contains("ActualizarSalidas(NM042)", ServerOutput.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArregloReturnsEachPath()
    {
        object dataOut;
        Connect(Port).BuscarPathProgramaArreglo(new object[] { "NM001" }, "/u", "A", "ana", out dataOut);
        // The stub combines its current directory with the code plus ".exe", then appends a space
        // and the parameter string.
        Assert.Equal(new object[] { Path.Combine(Environment.CurrentDirectory, "NM001.exe") + " /u" }, dataOut);
    }

    [Fact]
    public void GenerarRMTReturnsTheServersCount()
    {
        // The stub returns the number of elements passed in, here 2.
        Assert.Equal(2, Connect(Port).GenerarRMT(new object[] { "2026", "12" }));
    }

    [Fact]
    public void EjecutarSQLReturnsResultAndError()
    {
        object dataOut;
        string error;
        Assert.Equal(1, Connect(Port).EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Equal("The SQL statement is empty", error);
    }

    [Fact]
    public void CrearNovedadesAndActualizaDesiTerminadasReturnTheServersData()
    {
        var client = Connect(Port);
        object dataOut, dataIn = new object[] { "D1", 3 };
        string error;
        // The stub returns the input length and hands the same array back as its out value, so
        // both calls give 2 and echo dataIn.
        Assert.Equal(2, client.CrearNovedades(dataIn, out dataOut));
        Assert.Equal(dataIn, dataOut);
        Assert.Equal(2, client.ActualizaDesiTerminadas(ref dataIn, out dataOut, out error));
        Assert.Equal(dataIn, dataOut);
    }

    [Fact]
    public void DroppedSessionLogsInAgainAndRetriesOrReportsInactivity()
    {
        var client = Connect(IdlePort);
        object ownerData = "", prms = "", dataOut;
        // The snapshot is taken after Connect's login. Each of the next three calls follows an
        // idle sleep and is expected to log in again and retry, adding exactly 3 logins.
        int errors, recsOut, logins = IdleServer.Logins;
        string error;
        PastIdleLimit();
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("p", new byte[] { 9 }, 0, out errors, ref ownerData));
        PastIdleLimit();
        Assert.Equal(new byte[] { 9 }, client.AS_GetRecords("p", -1, out recsOut, 0, "", ref prms, ref ownerData));
        PastIdleLimit();
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        Assert.Equal(logins + 3, IdleServer.Logins);

        PastIdleLimit();
        // Generic after the same idle sleep is not expected to be retried. It is expected to fail
        // with a COMException whose message is the exception type name followed by the inactivity
        // text.
        var inactivity = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out dataOut));
        Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", inactivity.Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        var client = Connect(Port);
        // Reads KNmPdjef's non-public field com by reflection so the channel's state can be
        // checked after Dispose.
        var channel = (IClientChannel)typeof(KNmPdjef).GetField("com", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(client);
        client.Dispose();
        Assert.Equal(CommunicationState.Closed, channel.State);
    }
}
