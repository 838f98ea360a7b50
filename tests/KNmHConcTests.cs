/*
 * Runs the KNmHConc client against an in-process ServidorKNmHConc host, with one host and one
 * client per test, and reaches the client through its IKNmHConc and IAppServer views. The
 * constructor opens a host on a port of its own and points the client at it, and Dispose tears
 * both down. Most tests compare a result with what the host computes from the call's inputs, so
 * each expectation shows how the client converts arguments and results. Closing and reopening the
 * host drops its per-session state, and the last tests use this to check reconnection and replay
 * of the saved login.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmHConcBD;
using KNmHConcWCF;
using Midas;
using Xunit;

public class KNmHConcTests : IDisposable
{
    private static int siguientePuerto = 18600;
    /// <summary>
    /// The static counter is shared by every instance, and Interlocked.Increment keeps two
    /// instances from drawing the same value, so the first test gets 18601, the next 18602, and no
    /// two hosts in a run share a port.
    /// </summary>
    private readonly int puerto = Interlocked.Increment(ref siguientePuerto);
    private ServiceHost servidor;
    private readonly KNmHConc objeto = new KNmHConc();
    /// <summary>
    /// Both properties return the same object, so calls through either view reach one client and
    /// one host session.
    /// </summary>
    private IKNmHConc Kactus { get { return objeto; } }
    private IAppServer Midas { get { return objeto; } }

    public KNmHConcTests()
    {
        // xUnit builds a new instance for each test, so each test starts with a fresh host and a
        // client bound to it.
        servidor = ServidorKNmHConc.Abrir(puerto);
        Kactus.Set_Appserver("localhost", puerto.ToString());
    }

    public void Dispose()
    {
        // The client is released before the host closes. SetAppserverConectaYDisposeCierra has
        // already disposed it once, so that test passes only if a second Dispose does not throw.
        objeto.Dispose();
        servidor.Close();
    }

    private int Login(string usuario, out object salida, out string error)
    {
        return Kactus.ProgramLogin(new object[] { usuario }, out salida, out error);
    }

    private void Login(string usuario)
    {
        object salida;
        string error;
        Login(usuario, out salida, out error);
    }

    private void ReiniciaServidor()
    {
        // Closing the host ends its per-session service instance, so the reopened host on the same
        // port knows no user, company or stored data.
        servidor.Close();
        servidor = ServidorKNmHConc.Abrir(puerto);
    }

    [Fact]
    public void SetAppserverConectaYDisposeCierra()
    {
        Kactus.ActualizarSalidas("PROG01");
        objeto.Dispose();
        // After Dispose, the same call is expected to fail with a COMException.
        Assert.Throws<COMException>(() => Kactus.ActualizarSalidas("PROG01"));
    }

    [Fact]
    public void ProgramLoginAceptaUsuarioYRechazaVacio()
    {
        object salida;
        string error;
        Assert.Equal(0, Login("ana", out salida, out error));
        Assert.Equal(new object[] { "ana" }, salida);
        // An empty user makes the host answer 1 with its error text, and the client hands both
        // back without throwing.
        Assert.Equal(1, Login("", out salida, out error));
        Assert.Equal("Usuario no valido", error);
    }

    [Fact]
    public void GenericLlevaUsuarioEmpresaYDatos()
    {
        Login("ana");
        Kactus.AsignaEmpresa(new object[] { "EMP1" });
        object salida;
        // The host returns the input's length, 2, and puts user and company first; the 7 comes
        // back as "7" through ToString.
        Assert.Equal(2, Kactus.Generic(new object[] { "PROG01", 7 }, out salida));
        Assert.Equal(new object[] { "ana", "EMP1", "PROG01", "7" }, salida);
        // DBNull.Value is expected to reach the host as a one-element array. The count is 1, and
        // DBNull's ToString adds "" after user and company.
        Assert.Equal(1, Kactus.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "ana", "EMP1", "" }, salida);
    }

    [Fact]
    public void BuscarFechaServidorDaLaHoraDelServidor()
    {
        Assert.InRange(Kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void BuscarPathProgramaArregloDevuelveProgramasYParametros()
    {
        object salida;
        Kactus.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "par", "tipo", "cod", out salida);
        Assert.Equal(new object[] { "P1", "P2", "par", "tipo", "cod" }, salida);
        // A plain string where an array is needed is expected to fail with a COMException whose
        // message begins with the cast exception's type name.
        COMException e = Assert.Throws<COMException>(() => Kactus.BuscarPathProgramaArreglo("P1", "par", "tipo", "cod", out salida));
        Assert.StartsWith("System.InvalidCastException", e.Message);
    }

    [Fact]
    public void GenerarRMTDevuelveLaCuentaDelServidor()
    {
        Assert.Equal(3, Kactus.GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void EjecutarSQLPideLogin()
    {
        object salida;
        string error;
        // A fresh session has no user, so the host refuses with 1 before login and echoes the
        // input after it.
        Assert.Equal(1, Kactus.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
        Assert.Equal("No hay usuario en la sesion", error);
        Login("ana");
        Assert.Equal(0, Kactus.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
        Assert.Equal(new object[] { "SELECT 1" }, salida);
    }

    [Fact]
    public void MidasLeeYEscribe()
    {
        object dueno = null, parametros = DBNull.Value;
        int errores, registros;
        // The host returns null here, and the client is expected to give DBNull.Value in its
        // place.
        Assert.Same(DBNull.Value, Midas.AS_ApplyUpdates("Emp", "delta", 0, out errores, ref dueno));
        // The host returns the stored Delta, "delta", with RecsOut 1. The DBNull Params arrive as
        // { "" }, which AS_GetParams reports next, and come back through ref as "".
        Assert.Equal("delta", Midas.AS_GetRecords("Emp", -1, out registros, 0, null, ref parametros, ref dueno));
        Assert.Equal(1, registros);
        Assert.Equal("", parametros);
        Assert.Equal(new object[] { "" }, Midas.AS_GetParams("Emp", ref dueno));
        parametros = 5;
        Midas.AS_GetRecords("Emp", -1, out registros, 0, "", ref parametros, ref dueno);
        Assert.Equal(new object[] { 5 }, Midas.AS_GetParams("Emp", ref dueno));
        // Usa records a name only once, so after all these calls on "Emp" the list holds that
        // single name.
        Assert.Equal(new object[] { "Emp" }, Midas.AS_GetProviderNames());
        Assert.Equal("fila", Midas.AS_RowRequest("Emp", "fila", 0, ref dueno));
        Assert.Equal(new object[] { "" }, Midas.AS_DataRequest("Emp", DBNull.Value));
        parametros = "x";
        // AS_Execute's Params is a plain object in the service contract, so "x" is stored as it
        // is. AS_GetParams then returns "x", not { "x" } as it does after AS_GetRecords.
        Midas.AS_Execute("Emp", "cmd", ref parametros, ref dueno);
        Assert.Equal("x", Midas.AS_GetParams("Emp", ref dueno));
    }

    [Fact]
    public void FalloDelServidorEsCOMExceptionConSuMensaje()
    {
        object salida;
        // The null element makes the host's ToString throw. Since faults include exception
        // details, its message is expected at the start of the COMException.
        COMException e = Assert.Throws<COMException>(() => Kactus.Generic(new object[] { null }, out salida));
        Assert.StartsWith("Object reference not set to an instance of an object", e.Message);
    }

    [Fact]
    public void SesionCaidaReconectaConElLoginGuardado()
    {
        Login("ana");
        ReiniciaServidor();
        object salida;
        string error;
        // The restart lost the login, so a result of 0 rather than 1 with "No hay usuario en la
        // sesion" shows that the client logged in again as "ana" before the call.
        Assert.Equal(0, Kactus.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
        Assert.Equal(new object[] { "SELECT 1" }, salida);
        ReiniciaServidor();
        int errores;
        Assert.Same(DBNull.Value, Midas.AS_ApplyUpdates("Emp", "delta", 0, out errores, ref salida));
        ReiniciaServidor();
        // After a third restart the call is expected to fail instead, with a COMException ending
        // in the inactivity message.
        COMException e = Assert.Throws<COMException>(() => Kactus.Generic(new object[] { "x" }, out salida));
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
    }

    [Fact]
    public void SesionCaidaSinServidorOLoginRechazado()
    {
        object salida;
        string error;
        Login("ana");
        servidor.Close();
        // With the host closed, login reports failure through its result and error text rather
        // than an exception.
        Assert.Equal(1, Login("ana", out salida, out error));
        Assert.NotEmpty(error);
        servidor = ServidorKNmHConc.Abrir(puerto);
        // The test points the client at the reopened host again before going on.
        Kactus.Set_Appserver("localhost", puerto.ToString());
        Login("");
        ReiniciaServidor();
        COMException e = Assert.Throws<COMException>(() => Kactus.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
        // The expected message is the host's answer to an empty user, so reconnecting replays the
        // latest login, "", not the earlier "ana".
        Assert.Equal("Usuario no valido", e.Message);
    }
}
