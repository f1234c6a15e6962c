using System.Globalization;
using System.Threading;
using BririRen.galnorel.sistema.clases;
using Xunit;

namespace BririRen.Tests
{
    // Reglas puras de clsAccesoDatos: importe en letra y validacion de correos.
    public class ReglasTests
    {
        public ReglasTests()
        {
            // xUnit builds a new instance for each case, so every case runs under es-MX.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("es-MX"); // como web.config
        }

        [Theory]
        [InlineData(0, "MXN", "CERO PESOS 00/100 MXN")]
        [InlineData(16.5, "MXN", "DIECISEIS PESOS 50/100 MXN")]
        [InlineData(21, "USD", "VEINTIUN DOLARES 00/100 USD")]
        [InlineData(99.99, "EUR", "NOVENTA Y NUEVE EUROS 99/100 EUR")]
        [InlineData(115, "MXN", "CIENTO QUINCE PESOS 00/100 MXN")]
        [InlineData(555, "MXN", "QUINIENTOS CINCUENTA Y CINCO PESOS 00/100 MXN")]
        [InlineData(1999, "MXN", "MIL NOVECIENTOS NOVENTA Y NUEVE PESOS 00/100 MXN")]
        [InlineData(25300, "MXN", "VEINTICINCO MIL TRESCIENTOS PESOS 00/100 MXN")]
        [InlineData(1000000, "MXN", "UN MILLON DE PESOS 00/100 MXN")]
        [InlineData(3000000, "MXN", "TRES MILLONES DE  PESOS 00/100 MXN")]
        [InlineData(2500001, "MXN", "DOS MILLONES  QUINIENTOS MIL UN PESOS 00/100 MXN")]
        [InlineData(-7.25, "MXN", "SIETE PESOS 25/100 MXN")]
        public void CantidadEnLetra(double Cantidad, string Divisa, string Esperado)
        {
            Assert.Equal(Esperado, new clsAccesoDatos().CantidadEnLetra(Cantidad, Divisa));
        }

        [Theory]
        [InlineData("ventas@empresa.com.mx", true)]
        [InlineData("uno@empresa.mx; dos@otra.com", true)]
        [InlineData("uno@empresa.mx;sin-arroba.com", false)]
        [InlineData("nombre@dominio", false)]
        public void CorreoValido(string Direccion, bool Esperado)
        {
            Assert.Equal(Esperado, new clsAccesoDatos().CorreoValido(Direccion));
        }
    }
}
