/*
 * Builds a CFDI invoice as an XmlDocument in the cfd/3 namespace, plus a pipe-delimited original
 * string, from one document row and its detail rows. Both are read with clsAccesoDatos from tables
 * whose names join Session["Rfc"], Session["Sucursal"], a table stem and the Listado suffix.
 * GeneraXml drives the flow: it checks Listado, loads the document, detail and company certificate
 * data, calls CadenaOriginal, then emits elements in a fixed order and queries tax sums grouped by
 * rate. AgregaAtributo and AgregaDatoCO share the value rules in QuitarCharInvalidos and Agregar,
 * so fields given the same flags produce matching text in both outputs. ActualizarFolio takes the
 * UUID from an XML stream and stores it, the seal data and the XML bytes on the document row,
 * while TextoSql, IdSql and ListadoSql shape values concatenated into SQL.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Xml;
using System.IO;
using System.Text;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Inherits Page only to reach Session, whose Rfc and Sucursal values prefix every table name.
    /// For example, Rfc "X", Sucursal "1" and an empty Listado give the tables X1documento and
    /// X1desglose.
    /// </summary>
    public class clsCrearCFDI : Page
    {
        #region Generacion de XML

        /// <summary>
        /// Reads row 0 of the document table for every header value, so an IdDocumento that matches
        /// no row throws IndexOutOfRangeException at the first Rows[0] access. The string returned
        /// is whatever strMsjError holds when the method exits.
        /// </summary>
        public string GeneraXml(string IdDocumento, string TipoTimbrado, string Listado)
        {
            // Validated once here; DatosFactura, ConceptosFactura and CadenaOriginal call
            // ListadoSql again, which returns the same text, so repeating it changes nothing. An
            // invalid suffix throws ArgumentException before any query runs.
            Listado = ListadoSql(Listado);
            // The seal, certificate number and certificate start empty and are written as-is into
            // the sello, noCertificado and certificado attributes. Those attributes are mandatory
            // ("S"), so they appear even when empty.
            string strSello = "";
            string strNoCertificado = "";
            string strCertificado = "";
            string strTimbre = "";
            string strMsjError = "";

            // Filled through the out parameters of CrearCertificados straight from the company
            // row.
            byte[] ArchivoCer;
            byte[] ArchivoKey;
            string Contrasena;

            clsAccesoDatos DBC = new clsAccesoDatos();
            // Reused for each tax query below; every RegistroConsultado call replaces the previous
            // table.
            DataTable dtImpuestos = new DataTable();

            #region Obtiene los datos de la factura
            // Both tables are fetched before the original string is built, and CadenaOriginal then
            // walks the same DataTable instances. That keeps the detail-row order identical in the
            // string and in the XML.
            DataTable dtDatos = DatosFactura(IdDocumento, Listado);
            DataTable dtConceptos = ConceptosFactura(IdDocumento, Listado);
            #endregion

            //Crea archivos para sellar
            CrearCertificados(dtDatos.Rows[0]["RfcEmisor"].ToString(), out ArchivoCer, out ArchivoKey, out Contrasena);

            //Obtiene la cadena original
            string cadenaOriginal = CadenaOriginal(dtDatos, dtConceptos, Listado);
            // Any text other than exactly "Correcto" is handed back to the caller as the method
            // result.
            if (strMsjError != "Correcto") return strMsjError;

            #region Realiza el folio fiscal y crea el XML
            // Shared loop index for every loop in the method; each loop resets it to 0.
            int Col = 0;

            string RfcFactura = dtDatos.Rows[0]["RfcEmisor"].ToString().Trim();
            string Serie = dtDatos.Rows[0]["Serie"].ToString().Trim();

            // Left-pads the folio with ten zeros and keeps the last ten characters. "123" becomes
            // "0000000000123" and then "0000000123". A folio longer than ten digits loses its
            // leading digits: "12345678901" becomes "2345678901".
            string Folio = "0000000000" + dtDatos.Rows[0]["Folio"].ToString().Trim();
            Folio = Folio.Substring(Folio.Length - 10, 10);

            // Formatted without a time zone or fractional seconds. A DBNull in Fecha makes
            // Convert.ToDateTime throw InvalidCastException.
            DateTime Fecha = Convert.ToDateTime(dtDatos.Rows[0]["Fecha"]);
            string strFecha = Fecha.ToString("yyyy-MM-ddTHH:mm:ss");
            // Also converted unconditionally, so a DBNull here throws in the same way, even for
            // documents without an original fiscal folio.
            Fecha = Convert.ToDateTime(dtDatos.Rows[0]["FechaFolioFiscalOrig"]);
            string FechaFolioFiscalOrig = Fecha.ToString("yyyy-MM-ddTHH:mm:ss");

            // Every element below is created in this namespace and given the cfdi prefix, so all
            // nodes serialize as cfdi:Name.
            string ComprobanteXmlns = @"http://www.sat.gob.mx/cfd/3";
            string ComprobantePrefix = "cfdi";
            XmlDocument CCXml = new XmlDocument();

            // The document is still empty, so DocumentElement is null. InsertBefore with a null
            // reference node appends, which leaves the declaration as the first child, ahead of
            // the Comprobante appended at the end.
            XmlDeclaration decl = CCXml.CreateXmlDeclaration("1.0", "UTF-8", "");
            XmlElement root = CCXml.DocumentElement;
            CCXml.InsertBefore(decl, root);

            #region Comprobante
            // Attributes are appended in call order, so the order of the AgregaAtributo calls
            // below sets the attribute order in the output. The schemaLocation attribute goes
            // through the special case in AgregaAtributo that builds an xsi-prefixed attribute in
            // the namespace passed as the last argument.
            XmlNode Comprobante = CCXml.CreateNode(XmlNodeType.Element, "Comprobante", ComprobanteXmlns);
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "xsi:schemaLocation", "http://www.sat.gob.mx/cfd/3 http://www.sat.gob.mx/sitio_internet/cfd/3/cfdv32.xsd", ComprobanteXmlns);
            Comprobante.Prefix = ComprobantePrefix;
            // Namespace declarations are added as ordinary attributes whose names carry the xmlns
            // prefix. They are flagged mandatory character values, so they are always written.
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "xmlns:cfdi", "http://www.sat.gob.mx/cfd/3", "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "xmlns:xs", "http://www.w3.org/2001/XMLSchema", "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance", "");

            // Mandatory numeric values skip all zero and empty checks and are written as the
            // column text after cleaning, with no number formatting.
            AgregaAtributo("S", "N", ref CCXml, ref Comprobante, "version", dtDatos.Rows[0]["Version"].ToString(), "");
            // Optional character value: omitted when the cleaned text is empty, for example a
            // serie column that holds only spaces.
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante, "serie", dtDatos.Rows[0]["Serie"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref Comprobante, "folio", dtDatos.Rows[0]["Folio"].ToString(), "");
            AgregaAtributo("S", "D", ref CCXml, ref Comprobante, "fecha", strFecha, "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "formaDePago", dtDatos.Rows[0]["FormaDePago"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante, "condicionesDePago", dtDatos.Rows[0]["CondicionesDePago"].ToString(), "");
            AgregaAtributo("S", "$", ref CCXml, ref Comprobante, "subTotal", dtDatos.Rows[0]["Subtotal"].ToString(), "");
            // Mandatory money, so "0.00" is written even when there is no discount.
            AgregaAtributo("S", "$", ref CCXml, ref Comprobante, "descuento", dtDatos.Rows[0]["Descuento"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante, "motivoDescuento", dtDatos.Rows[0]["MotivoDescuento"].ToString(), "");
            // Formatted to four decimals from the original text, for example "17.5" becomes
            // "17.5000". Because it is optional, a zero rate is omitted. Parsing and formatting
            // both follow the thread's current culture, which decides the decimal separator.
            AgregaAtributo("N", "$", ref CCXml, ref Comprobante, "TipoCambio", dtDatos.Rows[0]["TipoCambio"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante, "Moneda", dtDatos.Rows[0]["Moneda"].ToString(), "");
            AgregaAtributo("S", "$", ref CCXml, ref Comprobante, "total", dtDatos.Rows[0]["Total"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "metodoDePago", dtDatos.Rows[0]["MetodoDePago"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "tipoDeComprobante", dtDatos.Rows[0]["TipoDeComprobante"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "LugarExpedicion", dtDatos.Rows[0]["LugarExpedicion"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante, "NumCtaPago", dtDatos.Rows[0]["NumCtaPago"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante, "FolioFiscalOrig", dtDatos.Rows[0]["FolioFiscalOrig"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante, "SerieFolioFiscalOrig", dtDatos.Rows[0]["SerieFolioFiscalOrig"].ToString(), "");
            AgregaAtributo("N", "$", ref CCXml, ref Comprobante, "MontoFolioFiscalOrig", dtDatos.Rows[0]["MontoFolioFiscalOrig"].ToString(), "");

            #region Sello, Certificado y numero de serie
            // Mandatory attributes that carry the empty values initialised at the top of the
            // method.
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "sello", strSello, "");
            AgregaAtributo("S", "N", ref CCXml, ref Comprobante, "noCertificado", strNoCertificado, "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante, "certificado", strCertificado, "");
            #endregion

            #region Emisor
            // Emisor gets DomicilioFiscal, ExpedidoEn and RegimenFiscal in that order.
            // CadenaOriginal appends the same values in the same sequence, so the two must be
            // changed together.
            XmlNode Emisor = CCXml.CreateNode(XmlNodeType.Element, "Emisor", ComprobanteXmlns);
            Emisor.Prefix = ComprobantePrefix;
            AgregaAtributo("S", "C", ref CCXml, ref Emisor, "rfc", dtDatos.Rows[0]["RfcEmisor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref Emisor, "nombre", dtDatos.Rows[0]["RazonSocialEmisor"].ToString(), "");

            #region DomicilioFiscal
            // Here calle, municipio, estado, pais and codigoPostal are mandatory; the other
            // address parts are dropped when empty.
            XmlNode DomicilioFiscal = CCXml.CreateNode(XmlNodeType.Element, "DomicilioFiscal", ComprobanteXmlns);
            DomicilioFiscal.Prefix = ComprobantePrefix;
            AgregaAtributo("S", "C", ref CCXml, ref DomicilioFiscal, "calle", dtDatos.Rows[0]["CalleEmisor"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref DomicilioFiscal, "noExterior", dtDatos.Rows[0]["NoExteriorEmisor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref DomicilioFiscal, "noInterior", dtDatos.Rows[0]["NoInteriorEmisor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref DomicilioFiscal, "colonia", dtDatos.Rows[0]["ColoniaEmisor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref DomicilioFiscal, "localidad", dtDatos.Rows[0]["LocalidadEmisor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref DomicilioFiscal, "referencia", dtDatos.Rows[0]["ReferenciaEmisor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref DomicilioFiscal, "municipio", dtDatos.Rows[0]["MunicipioEmisor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref DomicilioFiscal, "estado", dtDatos.Rows[0]["EstadoEmisor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref DomicilioFiscal, "pais", dtDatos.Rows[0]["PaisEmisor"].ToString(), "");
            AgregaAtributo("S", "N", ref CCXml, ref DomicilioFiscal, "codigoPostal", dtDatos.Rows[0]["CodigoPostalEmisor"].ToString(), "");

            // Children are attached only after their attributes are set; the attribute order is
            // fixed by the calls above.
            Emisor.AppendChild(DomicilioFiscal);
            #endregion

            #region ExpedidoEn
            // Always created and appended. Because pais is mandatory, the element has at least
            // that attribute even when every optional field is empty.
            XmlNode ExpedidoEn = CCXml.CreateNode(XmlNodeType.Element, "ExpedidoEn", ComprobanteXmlns);
            ExpedidoEn.Prefix = ComprobantePrefix;
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn, "calle", dtDatos.Rows[0]["CalleExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref ExpedidoEn, "noExterior", dtDatos.Rows[0]["NoExteriorExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn, "noInterior", dtDatos.Rows[0]["NoInteriorExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn, "colonia", dtDatos.Rows[0]["ColoniaExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn, "localidad", dtDatos.Rows[0]["LocalidadExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn, "referencia", dtDatos.Rows[0]["ReferenciaExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn, "municipio", dtDatos.Rows[0]["MunicipioExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn, "estado", dtDatos.Rows[0]["EstadoExpedidoEn"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref ExpedidoEn, "pais", dtDatos.Rows[0]["PaisExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref ExpedidoEn, "codigoPostal", dtDatos.Rows[0]["CodigoPostalExpedidoEn"].ToString(), "");

            Emisor.AppendChild(ExpedidoEn);
            #endregion

            #region RegimenFiscal
            // A single RegimenFiscal element built from one column of the document row.
            XmlNode RegimenFiscal = CCXml.CreateNode(XmlNodeType.Element, "RegimenFiscal", ComprobanteXmlns);
            RegimenFiscal.Prefix = ComprobantePrefix;
            AgregaAtributo("S", "C", ref CCXml, ref RegimenFiscal, "Regimen", dtDatos.Rows[0]["RegimenFiscal"].ToString(), "");

            Emisor.AppendChild(RegimenFiscal);
            #endregion

            Comprobante.AppendChild(Emisor);
            #endregion

            #region Receptor
            // Only rfc is mandatory for the receiver; nombre is dropped when empty.
            XmlNode Receptor = CCXml.CreateNode(XmlNodeType.Element, "Receptor", ComprobanteXmlns);
            Receptor.Prefix = ComprobantePrefix;
            AgregaAtributo("S", "C", ref CCXml, ref Receptor, "rfc", dtDatos.Rows[0]["RfcReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Receptor, "nombre", dtDatos.Rows[0]["RazonSocialReceptor"].ToString(), "");

            #region Domicilio
            // Every part of the receiver address except pais is optional.
            XmlNode Domicilio = CCXml.CreateNode(XmlNodeType.Element, "Domicilio", ComprobanteXmlns);
            Domicilio.Prefix = ComprobantePrefix;
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio, "calle", dtDatos.Rows[0]["CalleReceptor"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref Domicilio, "noExterior", dtDatos.Rows[0]["NoExteriorReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio, "noInterior", dtDatos.Rows[0]["NoInteriorReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio, "colonia", dtDatos.Rows[0]["ColoniaReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio, "localidad", dtDatos.Rows[0]["LocalidadReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio, "referencia", dtDatos.Rows[0]["ReferenciaReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio, "municipio", dtDatos.Rows[0]["MunicipioReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio, "estado", dtDatos.Rows[0]["EstadoReceptor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref Domicilio, "pais", dtDatos.Rows[0]["PaisReceptor"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref Domicilio, "codigoPostal", dtDatos.Rows[0]["CodigoPostalReceptor"].ToString(), "");

            Receptor.AppendChild(Domicilio);
            #endregion

            Comprobante.AppendChild(Receptor);
            #endregion

            #region Conceptos
            // One Concepto per detail row, in the order the query returned them. No ORDER BY is
            // used, and CadenaOriginal iterates this same DataTable, so the order matches.
            XmlNode Conceptos = CCXml.CreateNode(XmlNodeType.Element, "Conceptos", ComprobanteXmlns);
            Conceptos.Prefix = ComprobantePrefix;
            for (Col = 0; Col <= dtConceptos.Rows.Count - 1; Col++)
            {
                XmlNode Concepto = CCXml.CreateNode(XmlNodeType.Element, "Concepto", ComprobanteXmlns);
                Concepto.Prefix = ComprobantePrefix;
                // cantidad is mandatory numeric, so it is written as the cleaned column text
                // without decimal formatting.
                AgregaAtributo("S", "N", ref CCXml, ref Concepto, "cantidad", dtConceptos.Rows[Col]["Cantidad"].ToString(), "");
                AgregaAtributo("S", "C", ref CCXml, ref Concepto, "unidad", dtConceptos.Rows[Col]["UnidadMedida"].ToString(), "");
                AgregaAtributo("N", "C", ref CCXml, ref Concepto, "noIdentificacion", dtConceptos.Rows[Col]["NoIdentificacion"].ToString(), "");
                AgregaAtributo("S", "C", ref CCXml, ref Concepto, "descripcion", dtConceptos.Rows[Col]["Descripcion"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref Concepto, "valorUnitario", dtConceptos.Rows[Col]["ValorUnitario"].ToString(), "");
                // The line amount comes from the SubImporte column, formatted to two decimals.
                AgregaAtributo("S", "$", ref CCXml, ref Concepto, "importe", dtConceptos.Rows[Col]["SubImporte"].ToString(), "");

                Conceptos.AppendChild(Concepto);
            }
            Comprobante.AppendChild(Conceptos);
            #endregion

            #region Impuestos
            // Impuestos carries the two totals as attributes, then an optional Retenciones element
            // and an always-present Traslados element.
            XmlNode Impuestos = CCXml.CreateNode(XmlNodeType.Element, "Impuestos", ComprobanteXmlns);
            Impuestos.Prefix = ComprobantePrefix;

            if (Convert.ToDouble(dtDatos.Rows[0]["TotalImpuestosRetenidos"]) > 0)
                AgregaAtributo("S", "$", ref CCXml, ref Impuestos, "totalImpuestosRetenidos", dtDatos.Rows[0]["TotalImpuestosRetenidos"].ToString(), "");
            // The transferred total is mandatory, so "0.00" is written when no tax applies.
            AgregaAtributo("S", "$", ref CCXml, ref Impuestos, "totalImpuestosTrasladados", dtDatos.Rows[0]["TotalImpuestosTrasladados"].ToString(), "");

            // Probe query with one 'ISR' row per distinct positive Isr rate and one 'IVA' row per
            // distinct positive Retencion rate. UNION removes duplicate rows, so at most two rows
            // come back, and only the count decides whether Retenciones is built. The document Id
            // is taken from the loaded row rather than from IdDocumento.
            dtImpuestos = DBC.RegistroConsultado("SELECT 'ISR' AS Impuesto FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Isr>0 AND IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Isr " +
                "UNION SELECT 'IVA' AS Impuesto FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Retencion>0 AND IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Retencion");

            // With no rows, no Retenciones element is emitted at all, rather than an empty one.
            if (dtImpuestos.Rows.Count > 0)
            {
                //Retenciones
                XmlNode Retenciones = CCXml.CreateNode(XmlNodeType.Element, "Retenciones", ComprobanteXmlns);
                Retenciones.Prefix = ComprobantePrefix;

                // Grouping by rate yields one ISR Retencion per distinct rate. For example, detail
                // rows with Isr 10, 10 and 5 give two elements: one summing IsrTotal of both
                // rate-10 rows, one for the rate-5 row.
                dtImpuestos = DBC.RegistroConsultado("SELECT 'ISR' AS Impuesto,SUM(IsrTotal) AS Importe FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Isr>0 AND IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Isr");

                for (Col = 0; Col <= dtImpuestos.Rows.Count - 1; Col++)
                {
                    XmlNode Retencion = CCXml.CreateNode(XmlNodeType.Element, "Retencion", ComprobanteXmlns);
                    Retencion.Prefix = ComprobantePrefix;
                    AgregaAtributo("S", "C", ref CCXml, ref Retencion, "impuesto", dtImpuestos.Rows[Col]["Impuesto"].ToString(), "");
                    AgregaAtributo("S", "$", ref CCXml, ref Retencion, "importe", dtImpuestos.Rows[Col]["Importe"].ToString(), "");
                    Retenciones.AppendChild(Retencion);
                }

                // Same grouping for retained IVA: one element per distinct positive Retencion
                // rate, each summing RetencionTotal.
                dtImpuestos = DBC.RegistroConsultado("SELECT 'IVA' AS Impuesto,SUM(RetencionTotal) AS Importe FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Retencion>0 AND IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Retencion");

                for (Col = 0; Col <= dtImpuestos.Rows.Count - 1; Col++)
                {
                    XmlNode Retencion = CCXml.CreateNode(XmlNodeType.Element, "Retencion", ComprobanteXmlns);
                    Retencion.Prefix = ComprobantePrefix;
                    AgregaAtributo("S", "C", ref CCXml, ref Retencion, "impuesto", dtImpuestos.Rows[Col]["Impuesto"].ToString(), "");
                    AgregaAtributo("S", "$", ref CCXml, ref Retencion, "importe", dtImpuestos.Rows[Col]["Importe"].ToString(), "");
                    Retenciones.AppendChild(Retencion);
                }

                Impuestos.AppendChild(Retenciones);
            }

            //Traslados
            XmlNode Traslados = CCXml.CreateNode(XmlNodeType.Element, "Traslados", ComprobanteXmlns);
            // Traslados is appended even when both queries below return nothing, which leaves an
            // empty element.
            Traslados.Prefix = ComprobantePrefix;

            // One IEPS Traslado per distinct positive Ieps rate. The rate is formatted as money,
            // so 8 is written as "8.00".
            dtImpuestos = DBC.RegistroConsultado("SELECT 'IEPS' AS Impuesto,Ieps AS Tasa,SUM(IepsTotal) AS Importe FROM " +
                Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Ieps>0 AND" +
                " IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Ieps");

            for (Col = 0; Col <= dtImpuestos.Rows.Count - 1; Col++)
            {
                XmlNode Traslado = CCXml.CreateNode(XmlNodeType.Element, "Traslado", ComprobanteXmlns);
                Traslado.Prefix = ComprobantePrefix;
                AgregaAtributo("S", "C", ref CCXml, ref Traslado, "impuesto", dtImpuestos.Rows[Col]["Impuesto"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref Traslado, "tasa", dtImpuestos.Rows[Col]["Tasa"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref Traslado, "importe", dtImpuestos.Rows[Col]["Importe"].ToString(), "");
                Traslados.AppendChild(Traslado);
            }

            // Unlike the other tax queries, this one has no rate filter, so every detail row
            // counts. A rate-0 group still produces a Traslado with tasa "0.00" and importe
            // "0.00", since both are mandatory.
            dtImpuestos = DBC.RegistroConsultado("SELECT 'IVA' AS Impuesto,Iva AS Tasa,SUM(IvaTotal) AS Importe FROM " +
                Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE" +
                " IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Iva");

            for (Col = 0; Col <= dtImpuestos.Rows.Count - 1; Col++)
            {
                XmlNode Traslado = CCXml.CreateNode(XmlNodeType.Element, "Traslado", ComprobanteXmlns);
                Traslado.Prefix = ComprobantePrefix;
                AgregaAtributo("S", "C", ref CCXml, ref Traslado, "impuesto", dtImpuestos.Rows[Col]["Impuesto"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref Traslado, "tasa", dtImpuestos.Rows[Col]["Tasa"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref Traslado, "importe", dtImpuestos.Rows[Col]["Importe"].ToString(), "");
                Traslados.AppendChild(Traslado);
            }

            Impuestos.AppendChild(Traslados);
            #endregion

            Comprobante.AppendChild(Impuestos);
            #endregion

            // Appended after the declaration, so Comprobante becomes the document element.
            CCXml.AppendChild(Comprobante);
            // Encoding.UTF8.GetBytes writes no byte-order mark, while OuterXml includes the
            // declaration text.
            byte[] BXML = System.Text.Encoding.UTF8.GetBytes(CCXml.OuterXml);

            #endregion

            #region Timbrar Factura
            MemoryStream msXml = null;

            //TodosMuyBien
            if (strMsjError != "Correcto") return strMsjError;

            //Actualiza el folio
            ActualizarFolio(IdDocumento, msXml, strSello, strNoCertificado, strCertificado, TipoTimbrado, Listado);
            #endregion

            return strMsjError;
        }
        /// <summary>
        /// Copies the whole stream into BArchivo, then loads the same bytes into a DataSet to find
        /// the UUID. The stream must be non-null and contain a TimbreFiscalDigital element with a
        /// UUID attribute; otherwise the Tables lookup returns null and the next access throws.
        /// </summary>
        private void ActualizarFolio(string IdDocumento, MemoryStream ArchivoXml, string Sello, string NoCertificado, string Certificado, string TipoTimbrado, string Listado)
        {
            Listado = ListadoSql(Listado);
            DataSet lsDataSet = new DataSet();
            byte[] BArchivo = new byte[ArchivoXml.Length];
            // Rewinds before copying because the stream may sit at its end after being written; it
            // rewinds again because Read advanced it.
            ArchivoXml.Position = 0;
            ArchivoXml.Read(BArchivo, 0, (int)ArchivoXml.Length);
            ArchivoXml.Position = 0;
            // DataSet.ReadXml infers tables from element names and columns from attributes, which
            // is how TimbreFiscalDigital becomes a table with a UUID column.
            lsDataSet.ReadXml(ArchivoXml);
            // Only the first TimbreFiscalDigital row is used, trimmed of surrounding spaces.
            string FolioFiscal = lsDataSet.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString().Trim();

            #region Timbra Pagina Factura
            clsAccesoDatos DBC = new clsAccesoDatos();

            #region Actualizar Folios
            // One UPDATE sets the state to TipoTimbrado and stores the seal data and UUID.
            // TextoSql doubles single quotes, so a'b is stored as a''b and read back as a'b, and
            // IdSql reduces the id to a number or NULL.
            DBC.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " SET EstadoDocumento='" + TextoSql(TipoTimbrado) + "',Sello='" + TextoSql(Sello) + "',NoCertificado='" + TextoSql(NoCertificado) + "',Certificado='" + TextoSql(Certificado) + "',UUID='" + TextoSql(FolioFiscal) + "' WHERE Id=" + IdSql(IdDocumento), "");
            // A second statement stores the raw bytes copied from the stream, passed as the @Datos
            // parameter rather than concatenated into the SQL text.
            DBC.InsertarArchivo("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " SET ArchivoXml=@Datos WHERE Id=" + IdSql(IdDocumento), BArchivo);
            #endregion
            #endregion
        }
        /// <summary>
        /// Selects all columns of the document row with the given Id; an unparsable Id becomes NULL
        /// and matches no row.
        /// </summary>
        public DataTable DatosFactura(string Id, string Listado)
        {
            Listado = ListadoSql(Listado);
            clsAccesoDatos DBC = new clsAccesoDatos();
            DataTable dtDatos = DBC.RegistroConsultado("SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " WHERE Id=" + IdSql(Id));
            return dtDatos;
        }
        /// <summary>
        /// Selects every detail row whose IdDocumento matches, with the same NULL handling for an
        /// unparsable Id.
        /// </summary>
        public DataTable ConceptosFactura(string Id, string Listado)
        {
            Listado = ListadoSql(Listado);
            clsAccesoDatos DBC = new clsAccesoDatos();
            DataTable dtConceptos = DBC.RegistroConsultado("SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE IdDocumento=" + IdSql(Id));
            return dtConceptos;
        }
        /// <summary>
        /// Nothing is written to disk; the certificate, private key and password come back only
        /// through the out parameters. An empty company result throws on Rows[0], and a DBNull in
        /// either binary column throws InvalidCastException on the byte[] cast.
        /// </summary>
        static void CrearCertificados(string RfcEmpresa, out byte[] ArchivoCer, out byte[] ArchivoKey, out string Contrasena)
        {
            DataTable dtCertificados;
            clsAccesoDatos DBC = new clsAccesoDatos();

            dtCertificados = DBC.DatosEmpresa(RfcEmpresa);

            ArchivoCer = (byte[])dtCertificados.Rows[0]["CertificadoDigital"];
            ArchivoKey = (byte[])dtCertificados.Rows[0]["ClavePrivada"];
            Contrasena = dtCertificados.Rows[0]["ContrasenaCertificado"].ToString();
        }
        /// <summary>
        /// Builds "||v1|v2|...||" from values only, never names. It starts with "||", each included
        /// value adds value + "|", and one more "|" closes it, so values A and B give "||A|B||".
        /// The sequence is fixed by the call order here; each value goes through the same
        /// formatting and inclusion rules that AgregaAtributo uses.
        /// </summary>
        private string CadenaOriginal(DataTable dtDatos, DataTable dtConceptos, string Listado)
        {
            Listado = ListadoSql(Listado);
            clsAccesoDatos DBC = new clsAccesoDatos();
            DataTable dtImpuestos = new DataTable();

            DateTime Fecha = Convert.ToDateTime(dtDatos.Rows[0]["Fecha"]);
            DateTime FechaFolioFiscalOrig = Convert.ToDateTime(dtDatos.Rows[0]["FechaFolioFiscalOrig"]);
            string CO = "||";

            //3.2 Agregar atributos requeridos por la secuencia (ordenados)

            AgregaDatoCO(ref CO, "S", "N", "version", dtDatos.Rows[0]["Version"].ToString(), "0");
            // Must keep the same format string as GeneraXml so the date text matches the XML fecha
            // attribute.
            AgregaDatoCO(ref CO, "S", "D", "fecha", Fecha.ToString("yyyy-MM-ddTHH:mm:ss"), "0");
            AgregaDatoCO(ref CO, "S", "C", "tipoDeComprobante", dtDatos.Rows[0]["TipoDeComprobante"].ToString(), "0");
            AgregaDatoCO(ref CO, "S", "C", "formaDePago", dtDatos.Rows[0]["FormaDePago"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "condicionesDePago", dtDatos.Rows[0]["CondicionesDePago"].ToString(), "0");
            AgregaDatoCO(ref CO, "S", "$", "subTotal", dtDatos.Rows[0]["Subtotal"].ToString(), "0");
            AgregaDatoCO(ref CO, "S", "$", "descuento", dtDatos.Rows[0]["Descuento"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "$", "TipoCambio", dtDatos.Rows[0]["TipoCambio"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "Moneda", dtDatos.Rows[0]["Moneda"].ToString(), "0");
            AgregaDatoCO(ref CO, "S", "$", "total", dtDatos.Rows[0]["Total"].ToString(), "0");
            AgregaDatoCO(ref CO, "S", "C", "metodoDePago", dtDatos.Rows[0]["MetodoDePago"].ToString(), "0");
            AgregaDatoCO(ref CO, "S", "C", "LugarExpedicion", dtDatos.Rows[0]["LugarExpedicion"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "NumCtaPago", dtDatos.Rows[0]["NumCtaPago"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "FolioFiscalOrig", dtDatos.Rows[0]["FolioFiscalOrig"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "SerieFolioFiscalOrig", dtDatos.Rows[0]["SerieFolioFiscalOrig"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "$", "MontoFolioFiscalOrig", dtDatos.Rows[0]["MontoFolioFiscalOrig"].ToString(), "0");

            //Update Emisor
            AgregaDatoCO(ref CO, "S", "C", "rfc", dtDatos.Rows[0]["RfcEmisor"].ToString(), "0");
            // Mandatory here, matching the mandatory nombre attribute on Emisor in the XML.
            AgregaDatoCO(ref CO, "S", "C", "nombre", dtDatos.Rows[0]["RazonSocialEmisor"].ToString(), "");

            #region DomicilioFiscal
            // Emisor address values, followed directly by the ExpedidoEn values. Repeated field
            // names such as calle are harmless because only the values reach the string.
            AgregaDatoCO(ref CO, "S", "C", "calle", dtDatos.Rows[0]["CalleEmisor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "N", "noExterior", dtDatos.Rows[0]["NoExteriorEmisor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "noInterior", dtDatos.Rows[0]["NoInteriorEmisor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "colonia", dtDatos.Rows[0]["ColoniaEmisor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "localidad", dtDatos.Rows[0]["LocalidadEmisor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "referencia", dtDatos.Rows[0]["ReferenciaEmisor"].ToString(), "0");
            AgregaDatoCO(ref CO, "S", "C", "municipio", dtDatos.Rows[0]["MunicipioEmisor"].ToString(), "");
            AgregaDatoCO(ref CO, "S", "C", "estado", dtDatos.Rows[0]["EstadoEmisor"].ToString(), "");
            AgregaDatoCO(ref CO, "S", "C", "pais", dtDatos.Rows[0]["PaisEmisor"].ToString(), "0");
            AgregaDatoCO(ref CO, "S", "N", "codigoPostal", dtDatos.Rows[0]["CodigoPostalEmisor"].ToString(), "0");
            // ExpedidoEn values start here, in the same field order as the ExpedidoEn attributes
            // in the XML.
            AgregaDatoCO(ref CO, "N", "C", "calle", dtDatos.Rows[0]["CalleExpedidoEn"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "N", "noExterior", dtDatos.Rows[0]["NoExteriorExpedidoEn"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "noInterior", dtDatos.Rows[0]["NoInteriorExpedidoEn"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "colonia", dtDatos.Rows[0]["ColoniaExpedidoEn"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "localidad", dtDatos.Rows[0]["LocalidadExpedidoEn"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "referencia", dtDatos.Rows[0]["ReferenciaExpedidoEn"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "municipio", dtDatos.Rows[0]["MunicipioExpedidoEn"].ToString(), "");
            AgregaDatoCO(ref CO, "N", "C", "estado", dtDatos.Rows[0]["EstadoExpedidoEn"].ToString(), "");
            AgregaDatoCO(ref CO, "S", "C", "pais", dtDatos.Rows[0]["PaisExpedidoEn"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "N", "codigoPostal", dtDatos.Rows[0]["CodigoPostalExpedidoEn"].ToString(), "0");

            #endregion

            // The tax regime comes after both addresses, matching the position of RegimenFiscal
            // under Emisor.
            AgregaDatoCO(ref CO, "S", "C", "Regimen", dtDatos.Rows[0]["RegimenFiscal"].ToString(), "0");

            //Update Receptor
            AgregaDatoCO(ref CO, "S", "C", "rfc", dtDatos.Rows[0]["RfcReceptor"].ToString(), "0");
            // The receiver name is optional here, as it is in the XML.
            AgregaDatoCO(ref CO, "N", "C", "nombre", dtDatos.Rows[0]["RazonSocialReceptor"].ToString(), "0");

            #region Domicilio
            AgregaDatoCO(ref CO, "N", "C", "calle", dtDatos.Rows[0]["CalleReceptor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "N", "noExterior", dtDatos.Rows[0]["NoExteriorReceptor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "noInterior", dtDatos.Rows[0]["NoInteriorReceptor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "colonia", dtDatos.Rows[0]["ColoniaReceptor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "localidad", dtDatos.Rows[0]["LocalidadReceptor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "referencia", dtDatos.Rows[0]["ReferenciaReceptor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "C", "municipio", dtDatos.Rows[0]["MunicipioReceptor"].ToString(), "");
            AgregaDatoCO(ref CO, "N", "C", "estado", dtDatos.Rows[0]["EstadoReceptor"].ToString(), "");
            AgregaDatoCO(ref CO, "S", "C", "pais", dtDatos.Rows[0]["PaisReceptor"].ToString(), "0");
            AgregaDatoCO(ref CO, "N", "N", "codigoPostal", dtDatos.Rows[0]["CodigoPostalReceptor"].ToString(), "0");

            #endregion
            int Col = 0;

            // Six values per detail row in the same order as the Concepto attributes; optional
            // noIdentificacion is skipped when empty.
            for (Col = 0; Col <= dtConceptos.Rows.Count - 1; Col++)
            {
                AgregaDatoCO(ref CO, "S", "N", "cantidad", dtConceptos.Rows[Col]["Cantidad"].ToString(), "0");
                AgregaDatoCO(ref CO, "S", "C", "unidad", dtConceptos.Rows[Col]["UnidadMedida"].ToString(), "0");
                AgregaDatoCO(ref CO, "N", "C", "noIdentificacion", dtConceptos.Rows[Col]["NoIdentificacion"].ToString(), "0");
                AgregaDatoCO(ref CO, "S", "C", "descripcion", dtConceptos.Rows[Col]["Descripcion"].ToString(), "0");
                AgregaDatoCO(ref CO, "S", "$", "valorUnitario", dtConceptos.Rows[Col]["ValorUnitario"].ToString(), "0");
                AgregaDatoCO(ref CO, "S", "$", "importe", dtConceptos.Rows[Col]["SubImporte"].ToString(), "0");
            }

            // No probe query is needed here: an empty result adds nothing, while in the XML the
            // probe only controls whether the Retenciones wrapper exists.
            dtImpuestos = DBC.RegistroConsultado("SELECT 'ISR' AS Impuesto,SUM(IsrTotal) AS Importe FROM " +
                Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Isr>0 AND" +
                " IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Isr");

            for (Col = 0; Col <= dtImpuestos.Rows.Count - 1; Col++)
            {
                AgregaDatoCO(ref CO, "S", "C", "impuesto", dtImpuestos.Rows[Col]["Impuesto"].ToString(), "0");
                AgregaDatoCO(ref CO, "S", "$", "importe", dtImpuestos.Rows[Col]["Importe"].ToString(), "");
            }

            // Retained IVA grouped by rate, appended after all ISR retentions, matching the
            // element order in the XML.
            dtImpuestos = DBC.RegistroConsultado("SELECT 'IVA' AS Impuesto,SUM(RetencionTotal) AS Importe FROM " +
                Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Retencion>0 AND" +
                " IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Retencion");

            for (Col = 0; Col <= dtImpuestos.Rows.Count - 1; Col++)
            {
                AgregaDatoCO(ref CO, "S", "C", "impuesto", dtImpuestos.Rows[Col]["Impuesto"].ToString(), "0");
                AgregaDatoCO(ref CO, "S", "$", "importe", dtImpuestos.Rows[Col]["Importe"].ToString(), "");
            }

            // The retained total follows the individual retentions and is added only when
            // positive, under the same rule as the XML attribute.
            if (Convert.ToDouble(dtDatos.Rows[0]["TotalImpuestosRetenidos"]) > 0)
                AgregaDatoCO(ref CO, "S", "$", "totalImpuestosRetenidos", dtDatos.Rows[0]["TotalImpuestosRetenidos"].ToString(), "");

            // IEPS transfers first, then IVA transfers, each contributing impuesto, tasa and
            // importe per rate group.
            dtImpuestos = DBC.RegistroConsultado("SELECT 'IEPS' AS Impuesto,Ieps AS Tasa,SUM(IepsTotal) AS Importe FROM " +
                Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Ieps>0 AND" +
                " IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Ieps");

            for (Col = 0; Col <= dtImpuestos.Rows.Count - 1; Col++)
            {
                AgregaDatoCO(ref CO, "S", "C", "impuesto", dtImpuestos.Rows[Col]["Impuesto"].ToString(), "0");
                AgregaDatoCO(ref CO, "S", "$", "tasa", dtImpuestos.Rows[Col]["Tasa"].ToString(), "");
                AgregaDatoCO(ref CO, "S", "$", "importe", dtImpuestos.Rows[Col]["Importe"].ToString(), "");
            }

            // No rate filter, so a rate-0 IVA group still adds "IVA|0.00|0.00|".
            dtImpuestos = DBC.RegistroConsultado("SELECT 'IVA' AS Impuesto,Iva AS Tasa,SUM(IvaTotal) AS Importe FROM " +
                Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE" +
                " IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Iva");

            for (Col = 0; Col <= dtImpuestos.Rows.Count - 1; Col++)
            {
                AgregaDatoCO(ref CO, "S", "C", "impuesto", dtImpuestos.Rows[Col]["Impuesto"].ToString(), "0");
                AgregaDatoCO(ref CO, "S", "$", "tasa", dtImpuestos.Rows[Col]["Tasa"].ToString(), "");
                AgregaDatoCO(ref CO, "S", "$", "importe", dtImpuestos.Rows[Col]["Importe"].ToString(), "");
            }

            // Always added, so the string ends with this total even when it is "0.00".
            AgregaDatoCO(ref CO, "S", "$", "totalImpuestosTrasladados", dtDatos.Rows[0]["TotalImpuestosTrasladados"].ToString(), "");

            // The closing separator makes the string end in "||", for example "...|16.00||".
            CO = CO + "|";
            return CO;
        }
        /// <summary>
        /// Formats the value by type, cleans it, asks Agregar whether to keep it, and then appends
        /// an attribute to nodo. Attribute names are created without a namespace, except
        /// schemaLocation. Types are C character, N number, $ money with two decimals and D date.
        /// </summary>
        public void AgregaAtributo(string obligatorio, string tipo, ref XmlDocument CCXml, ref XmlNode nodo, string atributo, string valor, string EspacioDeNombres)
        {
            //tipo    Atributo
            //C       Caracter
            //N       numero
            //$       Moneda $0.00
            //D       Fecha

            XmlAttribute TmpAttr; //Variable temporal para poder crear el atributo.

            //Paso el valor a la variable temporal
            string valortmp = valor;

            //Le doy formato al valor
            if (tipo == "$") valor = String.Format("{0:0.00}", Convert.ToDouble(valor));
            // Uses the untouched original text, so the two-decimal result from the money step is
            // discarded. "17.5" gives "17.5000".
            if (atributo == "TipoCambio") valor = String.Format("{0:0.0000}", Convert.ToDouble(valortmp));

            // Cleaning runs after formatting, so Agregar sees trimmed text. A value of only spaces
            // becomes "" and is dropped when optional.
            valor = QuitarCharInvalidos(valor);
            
            if (Agregar(obligatorio, tipo, valor) == "SI")
            {
                // The only qualified attribute: prefix xsi, local name schemaLocation, namespace
                // from EspacioDeNombres.
                if (atributo == "xsi:schemaLocation")
                    TmpAttr = CCXml.CreateAttribute("xsi", "schemaLocation", EspacioDeNombres);
                else
                    TmpAttr = CCXml.CreateAttribute(atributo);

                // The value is stored as plain text; XmlDocument escapes characters such as & and
                // < when the document is serialized.
                TmpAttr.Value = valor;
                nodo.Attributes.Append(TmpAttr);
            }
        }
        /// <summary>
        /// Applies the same formatting, cleaning and inclusion test as AgregaAtributo, so when both
        /// callers pass the same obligatorio and tipo for a field, the text added here equals the
        /// attribute value in the XML.
        /// </summary>
        public void AgregaDatoCO(ref string CO, string obligatorio, string tipo, string campo, string valor, string SWReferencia)
        {
            //tipo -> C= caracter, N=numerico, D=Fecha, $=Moneda

            //Paso el valor a la variable temporal.
            string valortmp = valor;

            //Le doy formato al valor.
            if (tipo == "$") valor = String.Format("{0:0.00}", Convert.ToDouble(valor));
            if (campo == "TipoCambio") valor = String.Format("{0:0.0000}", Convert.ToDouble(valortmp));

            valor = QuitarCharInvalidos(valor);

            // Each included value is followed by one separator; omitted values leave no empty
            // slot, so "||A||B||" never appears for a skipped field.
            if (Agregar(obligatorio, tipo, valor) == "SI")
                CO = CO + valor + "|";
        }
        /// <summary>
        /// Returns "SI" or "NO". Mandatory values ("S") are always kept. Otherwise C and D drop
        /// empty text, while N and $ drop empty text and anything that parses to zero: optional
        /// "0.00" gives "NO" and "0.01" gives "SI". A type outside these four keeps the value.
        /// </summary>
        static string Agregar(string obligatorio, string tipo, string valor)
        {
            string Agregar = "SI";

            if (obligatorio == "S") Agregar = "SI";
            else
                switch (tipo)
                {
                    case "C":
                        if (valor.Length == 0) Agregar = "NO";
                        break;
                    case "N":
                        if (valor.Length == 0)
                            Agregar = "NO";
                        else
                            if (Convert.ToDouble(valor) == 0) Agregar = "NO";
                        break;
                    case "D":
                        if (valor.Length == 0) Agregar = "NO";
                        break;
                    case "$":
                        if (valor.Length == 0)
                            Agregar = "NO";
                        else
                            if (Convert.ToDouble(valor) == 0) Agregar = "NO";
                        break;
                }
            return Agregar;
        }
        /// <summary>
        /// Makes text fit inside a single-quoted SQL literal: null becomes "" and each ' becomes
        /// ''.
        /// </summary>
        static string TextoSql(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }
        /// <summary>
        /// long.TryParse allows surrounding whitespace and a sign, so " 42 " gives "42", while
        /// "42a" gives NULL. In SQL, "Id=NULL" compares as unknown and selects no rows.
        /// </summary>
        static string IdSql(string Id)
        {
            long Numero;
            return long.TryParse(Id, out Numero) ? Numero.ToString() : "NULL";
        }
        /// <summary>
        /// Allows only letters, digits and underscores, so "a_b" passes and "a-b" throws
        /// ArgumentException. char.IsLetterOrDigit also accepts non-ASCII letters such as "é". A
        /// null value becomes "".
        /// </summary>
        static string ListadoSql(string Listado)
        {
            string valor = Listado ?? "";
            foreach (char c in valor)
                if (!char.IsLetterOrDigit(c) && c != '_')
                    throw new ArgumentException("Listado");
            return valor;
        }
        /// <summary>
        /// Trims the value, removes characters with codes 0–31 and 127, and collapses runs of
        /// ordinary spaces to one. "a  b" becomes "a b". A removed control character resets the
        /// previous-character check, so "a \t b" keeps two spaces. A null input throws on Trim.
        /// </summary>
        static string QuitarCharInvalidos(string dato)
        {
            string Anterior = "";
            string Cadena = "";
            string Retorno = "";
            int I = 0;

            dato = dato.Trim();
            //Obtiene un carater y lo eleva para obtener el caracter en decimal
            for (I = 0; I <= dato.Length - 1; I++)
            {
                Cadena = dato.Substring(I, 1);
                // The switch has only a default branch, so every character goes through the code
                // check.
                switch (Cadena)
                {
                    default:
                        char c = Convert.ToChar(Cadena);
                        // The value is the UTF-16 code unit, so each half of a surrogate pair is
                        // checked on its own; both are above 127 and kept.
                        int decimalValue = c;

                        //Reemplaza elementos por espacios vacio
                        if (decimalValue == 127)
                        {
                            Cadena = "";
                        }
                        else if ((decimalValue >= 0 && decimalValue <= 31))
                        {
                            Cadena = "";
                        }

                        break;
                }

                // A space is skipped only when the kept character before it was also a space;
                // Anterior stores the possibly emptied character, which is why a removed control
                // character breaks a run.
                if (!(Anterior == " " && Cadena == " ")) Retorno = Retorno + Cadena;
                Anterior = Cadena;
            }

            return Retorno;
        }
        #endregion
    }
}
