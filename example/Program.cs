// Does the COM client's part: creates KNmHConc and calls it through IKNmHConc and Midas.IAppServer.
// Mono has no COM activation by ProgId, so the class is created directly.
// Run: dotnet run --project example -- localhost 8523 USER
using System;
using KNmHConcBD;
using Midas;

class Program
{
    static void Main(string[] args)
    {
        // One KNmHConc object serves as both IKNmHConc and IAppServer, so both kinds of call go
        // through one object, which is released once at the end.
        KNmHConc objeto = new KNmHConc();
        IKNmHConc kactus = objeto;
        IAppServer midas = objeto;

        // args[0] is the host and args[1] the port, both passed as strings; this call comes before
        // every other call here, as in the tests.
        kactus.Set_Appserver(args[0], args[1]);

        object salida;
        string error;
        // The user goes in as the single element of an object array, and salida may come back as
        // an array, which Texto prints element by element.
        int resultado = kactus.ProgramLogin(new object[] { args[2] }, out salida, out error);
        Console.WriteLine("ProgramLogin: " + resultado + " " + Texto(salida) + " error: " + error);

        kactus.AsignaEmpresa(new object[] { "EMPRESA1" });
        resultado = kactus.Generic(new object[] { "PROG01", 7 }, out salida);
        Console.WriteLine("Generic: " + resultado + " " + Texto(salida));

        Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());

        resultado = kactus.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error);
        Console.WriteLine("EjecutarSQL: " + resultado + " " + Texto(salida) + " error: " + error);

        int errores, registros;
        // dueno starts as null and parametros as DBNull.Value; these are the empty values the
        // MIDAS calls get here.
        object dueno = null, parametros = DBNull.Value;
        object aplicado = midas.AS_ApplyUpdates("Empleados", "paquete de cambios", 0, out errores, ref dueno);
        // AS_ApplyUpdates can give DBNull.Value, which would print as an empty string, so the
        // value is named instead.
        Console.WriteLine("AS_ApplyUpdates: " + (aplicado is DBNull ? "DBNull" : aplicado) + " errores: " + errores);
        object registro = midas.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref dueno);
        Console.WriteLine("AS_GetRecords: " + registro + " registros: " + registros);

        objeto.Dispose();
    }

    /// <summary>
    /// Arrays print as "{ a, b }", so { "ana" } becomes "{ ana }"; anything else goes through
    /// Convert.ToString, which gives "" for null.
    /// </summary>
    static string Texto(object valor)
    {
        object[] arreglo = valor as object[];
        return arreglo == null ? Convert.ToString(valor) : "{ " + string.Join(", ", arreglo) + " }";
    }
}
