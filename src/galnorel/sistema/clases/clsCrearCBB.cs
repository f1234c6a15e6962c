/*
 * Builds an electronic invoice XML document in the cfdi namespace from one document row and its
 * detail rows, stores the XML on that row and marks the row as invoiced. GeneraXml reads the
 * header through DatosFactura and the lines through ConceptosFactura, and both check their
 * parameters with ParametrosValidos. GeneraXml then builds nested nodes, setting every attribute
 * through AgregaAtributo. AgregaAtributo cleans each value with QuitarCharInvalidos and asks
 * Agregar whether an optional value should appear. Tax groups come from further queries on the
 * same detail table. Last, the XML is turned into UTF-8 bytes, and ActualizarFolio writes those
 * bytes and the company's approval columns back to the document row.
 */
using ThoughtWorks.QRCode;
using System;
using System.Web;//Reference required
using System.Data;
using System.Xml;
using System.Web.UI;
using System.Text.RegularExpressions;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Clase para crear el archivo XML del comprobante
    /// </summary>
    public class clsCrearCBB : Page
    {
        /// <summary>
        /// Returns "Correcto" when every step succeeds; any failure reaches the caller as an
        /// exception. IdDocumento must parse as a long and Listado may hold only letters, digits or
        /// underscores. Otherwise both tables come back empty and the first Rows[0] read below
        /// throws IndexOutOfRangeException. Every table name used here is the session's Rfc value,
        /// then its Sucursal value, then a base name, then the Listado suffix.
        /// </summary>
        public String GeneraXml(String IdDocumento, String Listado)
        {
            //Variables
            string Sello = "";
            string NumeroAprobacion = "";
            string Certificado = "";

            byte[] ArchivoXmlByte;//Guarda el vector con el archivo XML
            // This one connection object serves the tax queries and the DatosEmpresa lookup near
            // the end.
            clsAccesoDatos dbConexion = new clsAccesoDatos();//Consulta
            // Reused for each tax query below; each query overwrites the previous result.
            DataTable dt = new DataTable();//Manipulador
            DataTable dtEmpresa = new DataTable();//Manipulador
            DataTable dtDatosDetalle = DatosFactura(IdDocumento, Listado);//Datos que requerimos de la tabla documento
            DataTable dtDatosConceptos = ConceptosFactura(IdDocumento, Listado);//Datos que requerimos de la tabla desglose
            int Registro=0;//Contador


            //Datos requeridos
            string RfcEmisor = dtDatosDetalle.Rows[0]["RfcEmisor"].ToString().Trim();
            string Serie = dtDatosDetalle.Rows[0]["Serie"].ToString().Trim();
            string Folio = "0000000000" + dtDatosDetalle.Rows[0]["Folio"].ToString().Trim();
            Folio = Folio.Substring(Folio.Length - 10, 10);
            // Only the header's first row is read, so the document Id is expected to pick out a
            // single row.
            DateTime Fecha = System.Convert.ToDateTime(dtDatosDetalle.Rows[0]["Fecha"]);
            // Gives year-month-day, a literal T, then 24-hour time to the second, with no
            // fractional seconds and no time-zone offset.
            string FechaDato = Fecha.ToString("yyyy-MM-ddTHH:mm:ss");

            //Declaracion XML
            XmlDeclaration xmldecl;
            XmlNode Comprobante_, Emisor_, DomicilioFiscal_, ExpedidoEn_, Receptor_, Domicilio_, Concepto_, Conceptos_, Impuestos_, Retencion_, XmlRetenciones_, XmlTraslado_, Traslados_, XmlRegimenFiscal_;
            // Every element is created in this namespace and then given the cfdi prefix, so each
            // one is written as cfdi:Name.
            string FacturacionElectronica_Namespace = "http://www.sat.gob.mx/cfd/3";
            string prefijoFacturaElectronica = "cfdi";


            //Creamos Documento XML
            XmlDocument CCXml = new XmlDocument(); //Comprobante Fiscal Digital
            // The empty standalone argument leaves standalone out of the declaration.
            xmldecl = CCXml.CreateXmlDeclaration("1.0", "UTF-8", "");
            XmlElement root = CCXml.DocumentElement;
            // The document is still empty, so root is null, and InsertBefore with a null reference
            // appends the declaration. Comprobante_ is appended only at the very end, so the
            // declaration stays first.
            CCXml.InsertBefore(xmldecl, root);

            Comprobante_ = CCXml.CreateNode(XmlNodeType.Element, "Comprobante", FacturacionElectronica_Namespace);
            // schemaLocation takes the special branch in AgregaAtributo, which creates a prefixed
            // attribute in the namespace given as the last argument. The xmlns:… attributes that
            // follow are created by qualified name, and that makes them namespace declarations.
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante_, "xsi:schemaLocation", "http://www.sat.gob.mx/cfd/3 http://www.sat.gob.mx/sitio_internet/cfd/3/cfdv32.xsd", FacturacionElectronica_Namespace);
            Comprobante_.Prefix = prefijoFacturaElectronica;
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante_, "xmlns:cfdi", "http://www.sat.gob.mx/cfd/3", "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante_, "xmlns:xs", "http://www.w3.org/2001/XMLSchema", "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante_, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance", "");
            // The first flag marks the attribute as required: "S" is always written, while "N" is
            // dropped when empty, or when zero for the N and $ kinds. The second flag is the value
            // kind that Agregar checks, and "$" values are also formatted to two decimals.
            AgregaAtributo("S", "N", ref CCXml, ref Comprobante_, "version", dtDatosDetalle.Rows[0]["Version"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante_, "serie", dtDatosDetalle.Rows[0]["Serie"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref Comprobante_, "folio", dtDatosDetalle.Rows[0]["Folio"].ToString(), "");
            AgregaAtributo("S", "D", ref CCXml, ref Comprobante_, "fecha", FechaDato, "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante_, "formaDePago", dtDatosDetalle.Rows[0]["FormaDePago"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante_, "condicionesDePago", dtDatosDetalle.Rows[0]["CondicionesDePago"].ToString(), "");
            AgregaAtributo("S", "$", ref CCXml, ref Comprobante_, "subTotal", dtDatosDetalle.Rows[0]["Subtotal"].ToString(), "");
            AgregaAtributo("S", "$", ref CCXml, ref Comprobante_, "descuento", dtDatosDetalle.Rows[0]["Descuento"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante_, "motivoDescuento", dtDatosDetalle.Rows[0]["MotivoDescuento"].ToString(), "");
            
            // TipoCambio is optional but of kind "$", and AgregaAtributo formats it before Agregar
            // runs. An empty value therefore throws FormatException, while 0 becomes "0.00" and is
            // then dropped.
            AgregaAtributo("N", "$", ref CCXml, ref Comprobante_, "TipoCambio", dtDatosDetalle.Rows[0]["TipoCambio"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante_, "Moneda", dtDatosDetalle.Rows[0]["Moneda"].ToString(), "");
            AgregaAtributo("S", "$", ref CCXml, ref Comprobante_, "total", dtDatosDetalle.Rows[0]["Total"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante_, "metodoDePago", dtDatosDetalle.Rows[0]["MetodoDePago"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante_, "tipoDeComprobante", dtDatosDetalle.Rows[0]["TipoDeComprobante"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante_, "sello", Sello, "");
            AgregaAtributo("S", "N", ref CCXml, ref Comprobante_, "noCertificado", NumeroAprobacion, "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante_, "certificado", Certificado, "");
            AgregaAtributo("S", "C", ref CCXml, ref Comprobante_, "LugarExpedicion", dtDatosDetalle.Rows[0]["LugarExpedicion"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Comprobante_, "NumCtaPago", dtDatosDetalle.Rows[0]["NumCtaPago"].ToString(), "");

            // Emisor holds the fiscal address, the place of issue and the tax regime. Children are
            // written in the order they are appended.
            Emisor_ = CCXml.CreateNode(XmlNodeType.Element, "Emisor", FacturacionElectronica_Namespace);
            Emisor_.Prefix = prefijoFacturaElectronica;
            AgregaAtributo("S", "C", ref CCXml, ref Emisor_, "rfc", dtDatosDetalle.Rows[0]["RfcEmisor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref Emisor_, "nombre", dtDatosDetalle.Rows[0]["RazonSocialEmisor"].ToString(), "");
            DomicilioFiscal_ = CCXml.CreateNode(XmlNodeType.Element, "DomicilioFiscal", FacturacionElectronica_Namespace);
            DomicilioFiscal_.Prefix = prefijoFacturaElectronica;
            AgregaAtributo("S", "C", ref CCXml, ref DomicilioFiscal_, "calle", dtDatosDetalle.Rows[0]["CalleEmisor"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref DomicilioFiscal_, "noExterior", dtDatosDetalle.Rows[0]["NoExteriorEmisor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref DomicilioFiscal_, "noInterior", dtDatosDetalle.Rows[0]["NoInteriorEmisor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref DomicilioFiscal_, "colonia", dtDatosDetalle.Rows[0]["ColoniaEmisor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref DomicilioFiscal_, "localidad", dtDatosDetalle.Rows[0]["LocalidadEmisor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref DomicilioFiscal_, "referencia", dtDatosDetalle.Rows[0]["ReferenciaEmisor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref DomicilioFiscal_, "municipio", dtDatosDetalle.Rows[0]["MunicipioEmisor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref DomicilioFiscal_, "estado", dtDatosDetalle.Rows[0]["EstadoEmisor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref DomicilioFiscal_, "pais", dtDatosDetalle.Rows[0]["PaisEmisor"].ToString(), "");
            AgregaAtributo("S", "N", ref CCXml, ref DomicilioFiscal_, "codigoPostal", dtDatosDetalle.Rows[0]["CodigoPostalEmisor"].ToString(), "");
            Emisor_.AppendChild(DomicilioFiscal_);
            ExpedidoEn_ = CCXml.CreateNode(XmlNodeType.Element, "ExpedidoEn", FacturacionElectronica_Namespace);
            ExpedidoEn_.Prefix = prefijoFacturaElectronica;
            // Only pais is required here, so ExpedidoEn keeps at least that attribute even when
            // every other column is empty.
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn_, "calle", dtDatosDetalle.Rows[0]["CalleExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref ExpedidoEn_, "noExterior", dtDatosDetalle.Rows[0]["NoExteriorExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn_, "noInterior", dtDatosDetalle.Rows[0]["NoInteriorExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn_, "colonia", dtDatosDetalle.Rows[0]["ColoniaExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn_, "localidad", dtDatosDetalle.Rows[0]["LocalidadExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn_, "municipio", dtDatosDetalle.Rows[0]["MunicipioExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref ExpedidoEn_, "estado", dtDatosDetalle.Rows[0]["EstadoExpedidoEn"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref ExpedidoEn_, "pais", dtDatosDetalle.Rows[0]["PaisExpedidoEn"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref ExpedidoEn_, "codigoPostal", dtDatosDetalle.Rows[0]["CodigoPostalExpedidoEn"].ToString(), "");
            Emisor_.AppendChild(ExpedidoEn_);
            XmlRegimenFiscal_ = CCXml.CreateNode(XmlNodeType.Element, "RegimenFiscal", FacturacionElectronica_Namespace);
            XmlRegimenFiscal_.Prefix = prefijoFacturaElectronica;
            AgregaAtributo("S", "C", ref CCXml, ref XmlRegimenFiscal_, "Regimen", dtDatosDetalle.Rows[0]["RegimenFiscal"].ToString(), "");
            Emisor_.AppendChild(XmlRegimenFiscal_);
            // Comprobante's children are written in append order: Emisor, Receptor, Conceptos,
            // Impuestos.
            Comprobante_.AppendChild(Emisor_);

            // Of the receiver's attributes, only rfc and the address's pais are required;
            // everything else is dropped when empty.
            Receptor_ = CCXml.CreateNode(XmlNodeType.Element, "Receptor", FacturacionElectronica_Namespace);
            Receptor_.Prefix = prefijoFacturaElectronica;
            AgregaAtributo("S", "C", ref CCXml, ref Receptor_, "rfc", dtDatosDetalle.Rows[0]["RfcReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Receptor_, "nombre", dtDatosDetalle.Rows[0]["RazonSocialReceptor"].ToString(), "");
            Domicilio_ = CCXml.CreateNode(XmlNodeType.Element, "Domicilio", FacturacionElectronica_Namespace);
            Domicilio_.Prefix = prefijoFacturaElectronica;
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio_, "calle", dtDatosDetalle.Rows[0]["CalleReceptor"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref Domicilio_, "noExterior", dtDatosDetalle.Rows[0]["NoExteriorReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio_, "noInterior", dtDatosDetalle.Rows[0]["NoInteriorReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio_, "colonia", dtDatosDetalle.Rows[0]["ColoniaReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio_, "localidad", dtDatosDetalle.Rows[0]["LocalidadReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio_, "referencia", dtDatosDetalle.Rows[0]["ReferenciaReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio_, "municipio", dtDatosDetalle.Rows[0]["MunicipioReceptor"].ToString(), "");
            AgregaAtributo("N", "C", ref CCXml, ref Domicilio_, "estado", dtDatosDetalle.Rows[0]["EstadoReceptor"].ToString(), "");
            AgregaAtributo("S", "C", ref CCXml, ref Domicilio_, "pais", dtDatosDetalle.Rows[0]["PaisReceptor"].ToString(), "");
            AgregaAtributo("N", "N", ref CCXml, ref Domicilio_, "codigoPostal", dtDatosDetalle.Rows[0]["CodigoPostalReceptor"].ToString(), "");
            Receptor_.AppendChild(Domicilio_);
            Comprobante_.AppendChild(Receptor_);
            Conceptos_ = CCXml.CreateNode(XmlNodeType.Element, "Conceptos", FacturacionElectronica_Namespace);
            Conceptos_.Prefix = prefijoFacturaElectronica;

            //Agrega conceptos
            for(Registro=0;Registro<=dtDatosConceptos.Rows.Count-1;Registro++)
            {
                // Adds one Concepto per detail row, in query order. With no rows the loop does
                // nothing, but the empty Conceptos element is still appended below.
                Concepto_ = CCXml.CreateNode(XmlNodeType.Element, "Concepto", FacturacionElectronica_Namespace);
                Concepto_.Prefix = prefijoFacturaElectronica;
                AgregaAtributo("S", "N", ref CCXml, ref Concepto_, "cantidad", dtDatosConceptos.Rows[Registro]["Cantidad"].ToString(), "");
                AgregaAtributo("N", "C", ref CCXml, ref Concepto_, "unidad", dtDatosConceptos.Rows[Registro]["UnidadMedida"].ToString(), "");
                AgregaAtributo("N", "C", ref CCXml, ref Concepto_, "noIdentificacion", dtDatosConceptos.Rows[Registro]["NoIdentificacion"].ToString(), "");
                AgregaAtributo("S", "C", ref CCXml, ref Concepto_, "descripcion", dtDatosConceptos.Rows[Registro]["Descripcion"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref Concepto_, "valorUnitario", dtDatosConceptos.Rows[Registro]["ValorUnitario"].ToString(), "");
                // importe is copied from the SubImporte column rather than computed from cantidad
                // and valorUnitario.
                AgregaAtributo("S", "$", ref CCXml, ref Concepto_, "importe", dtDatosConceptos.Rows[Registro]["SubImporte"].ToString(), "");
                Conceptos_.AppendChild(Concepto_);
            }
            Comprobante_.AppendChild(Conceptos_);


            Impuestos_ = CCXml.CreateNode(XmlNodeType.Element, "Impuestos", FacturacionElectronica_Namespace);
            Impuestos_.Prefix = prefijoFacturaElectronica;
            // The withheld total appears only when positive, but the transferred total is required
            // and is written as 0.00 when zero.
            if (System.Convert.ToDouble(dtDatosDetalle.Rows[0]["TotalImpuestosRetenidos"]) > 0) AgregaAtributo("S", "$", ref CCXml, ref Impuestos_, "totalImpuestosRetenidos", dtDatosDetalle.Rows[0]["TotalImpuestosRetenidos"].ToString(), "");
            AgregaAtributo("S", "$", ref CCXml, ref Impuestos_, "totalImpuestosTrasladados", dtDatosDetalle.Rows[0]["TotalImpuestosTrasladados"].ToString(), "");

            // This UNION only tests whether any line of the document has a positive Isr or
            // Retencion rate, and only its row count is used. With no rows the Retenciones element
            // is left out entirely. The document is matched by the header's Id column.
            dt = dbConexion.RegistroConsultado("SELECT 'ISR' AS Impuesto FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Isr>0 AND IdDocumento=" + dtDatosDetalle.Rows[0]["Id"] + " GROUP BY Isr UNION SELECT 'IVA' AS Impuesto FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Retencion>0 AND IdDocumento=" + dtDatosDetalle.Rows[0]["Id"] + " GROUP BY Retencion");
            if (dt.Rows.Count > 0)
            {
                Retencion_ = CCXml.CreateNode(XmlNodeType.Element, "Retenciones", FacturacionElectronica_Namespace);
                Retencion_.Prefix = prefijoFacturaElectronica;
                // Adds one ISR Retencion per distinct Isr rate, summing IsrTotal within each rate.
                // For example, lines at rates 10, 10 and 5 give two elements.
                dt = dbConexion.RegistroConsultado("SELECT 'ISR' AS Impuesto,SUM(IsrTotal) AS Importe FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Isr>0 AND IdDocumento=" + dtDatosDetalle.Rows[0]["Id"] + " GROUP BY Isr");
                for (Registro = 0; Registro <= dt.Rows.Count - 1; Registro++)
                {
                    XmlRetenciones_ = CCXml.CreateNode(XmlNodeType.Element, "Retencion", FacturacionElectronica_Namespace);
                    XmlRetenciones_.Prefix = prefijoFacturaElectronica;
                    AgregaAtributo("S", "C", ref CCXml, ref XmlRetenciones_, "impuesto", dt.Rows[Registro]["Impuesto"].ToString(), "");
                    AgregaAtributo("S", "$", ref CCXml, ref XmlRetenciones_, "importe", dt.Rows[Registro]["Importe"].ToString(), "");
                    Retencion_.AppendChild(XmlRetenciones_);
                }

                // Withheld IVA is grouped the same way, by the Retencion rate summing
                // RetencionTotal, and its elements always follow the ISR ones.
                dt = dbConexion.RegistroConsultado("SELECT 'IVA' AS Impuesto,SUM(RetencionTotal) AS Importe FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Retencion>0 AND IdDocumento=" + dtDatosDetalle.Rows[0]["Id"] + " GROUP BY Retencion");
                for (Registro = 0; Registro <= dt.Rows.Count - 1; Registro++)
                {
                    XmlRetenciones_ = CCXml.CreateNode(XmlNodeType.Element, "Retencion", FacturacionElectronica_Namespace);
                    XmlRetenciones_.Prefix = prefijoFacturaElectronica;
                    AgregaAtributo("S", "C", ref CCXml, ref XmlRetenciones_, "impuesto", dt.Rows[Registro]["Impuesto"].ToString(), "");
                    AgregaAtributo("S", "$", ref CCXml, ref XmlRetenciones_, "importe", dt.Rows[Registro]["Importe"].ToString(), "");
                    Retencion_.AppendChild(XmlRetenciones_);
                }

                Impuestos_.AppendChild(Retencion_);
            }

            // Traslados is always appended, even when both queries below return no rows.
            Traslados_ = CCXml.CreateNode(XmlNodeType.Element, "Traslados", FacturacionElectronica_Namespace);
            Traslados_.Prefix = prefijoFacturaElectronica;
            //IEPS
            dt = dbConexion.RegistroConsultado("SELECT 'IEPS' AS Impuesto,Ieps AS Tasa,SUM(IepsTotal) AS Importe FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE Ieps>0 AND IdDocumento=" + dtDatosDetalle.Rows[0]["Id"] + " GROUP BY Ieps");
            for (Registro = 0; Registro <= dt.Rows.Count - 1; Registro++)
            {
                XmlTraslado_ = CCXml.CreateNode(XmlNodeType.Element, "Traslado", FacturacionElectronica_Namespace);
                XmlTraslado_.Prefix = prefijoFacturaElectronica;
                AgregaAtributo("S", "C", ref CCXml, ref XmlTraslado_, "impuesto", dt.Rows[Registro]["Impuesto"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref XmlTraslado_, "tasa", dt.Rows[Registro]["Tasa"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref XmlTraslado_, "importe", dt.Rows[Registro]["Importe"].ToString(), "");
                Traslados_.AppendChild(XmlTraslado_);
            }
            //IVA
            dt = dbConexion.RegistroConsultado("SELECT 'IVA' AS Impuesto,Iva AS Tasa,SUM(IvaTotal) AS Importe FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE IdDocumento=" + dtDatosDetalle.Rows[0]["Id"] + " GROUP BY Iva");
            for (Registro = 0; Registro <= dt.Rows.Count - 1; Registro++)
            {
                XmlTraslado_ = CCXml.CreateNode(XmlNodeType.Element, "Traslado", FacturacionElectronica_Namespace);
                XmlTraslado_.Prefix = prefijoFacturaElectronica;
                AgregaAtributo("S", "C", ref CCXml, ref XmlTraslado_, "impuesto", dt.Rows[Registro]["Impuesto"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref XmlTraslado_, "tasa", dt.Rows[Registro]["Tasa"].ToString(), "");
                AgregaAtributo("S", "$", ref CCXml, ref XmlTraslado_, "importe", dt.Rows[Registro]["Importe"].ToString(), "");
                Traslados_.AppendChild(XmlTraslado_);
            }

            Impuestos_.AppendChild(Traslados_);
            Comprobante_.AppendChild(Impuestos_);

            // Comprobante becomes the document element and follows the declaration inserted
            // earlier.
            CCXml.AppendChild(Comprobante_);
            // OuterXml includes the declaration, and Encoding.GetBytes adds no byte order mark, so
            // the bytes begin with the declaration itself.
            ArchivoXmlByte = System.Text.Encoding.UTF8.GetBytes(CCXml.OuterXml);
            // The company is looked up by the trimmed emitter RFC, and ActualizarFolio reads its
            // first row, so this must return at least one row.
            dtEmpresa = dbConexion.DatosEmpresa(RfcEmisor);
            // The database is written only after the whole XML is built, so an exception earlier
            // in this method leaves the document row untouched.
            ActualizarFolio(IdDocumento, ArchivoXmlByte, dtEmpresa, Listado);



            return "Correcto";
        }

        /*----------------------------------------------------------------------------
        'Funcion que carga los datos de documento
        '---------------------------------------------------------------------------*/
        public DataTable DatosFactura(String Id, String Listado)
        {
            //Declarar clases
            clsAccesoDatos dbConexion = new clsAccesoDatos();
            DataTable dt = new DataTable();
            // Invalid parameters return the empty table created above instead of running a query.
            if (!ParametrosValidos(Id, Listado)) return dt;
            dt = dbConexion.RegistroConsultado("SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " WHERE Id=" + Id);
            return dt;
        }
        /*----------------------------------------------------------------------------
        'Función que ejecuta un query  SELECT a las tablas de conceptos
        '---------------------------------------------------------------------------*/
        public DataTable ConceptosFactura(String Id, String Listado)
        {
            //Declarar clases
            clsAccesoDatos dbConexion = new clsAccesoDatos();
            DataTable dt = new DataTable();
            if (!ParametrosValidos(Id, Listado)) return dt;
            // Detail rows link to their document through IdDocumento; GeneraXml reads Cantidad,
            // UnidadMedida, NoIdentificacion, Descripcion, ValorUnitario and SubImporte from them.
            dt = dbConexion.RegistroConsultado("SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE IdDocumento=" + Id);
            return dt;
        }
        /*----------------------------------------------------------------------------
        'Función que valida que el Id sea numérico y el listado alfanumérico
        '---------------------------------------------------------------------------*/
        private static bool ParametrosValidos(string Id, string Listado)
        {
            long IdNumero;
            // long.TryParse allows surrounding whitespace and a leading sign, so " 42" and "-42"
            // pass, while "42a", "" and null fail.
            if (!long.TryParse(Id, out IdNumero)) return false;
            // A null Listado is accepted. The empty string also matches because of *, and since
            // concatenating null adds nothing, both pick the base table name.
            if (Listado != null && !Regex.IsMatch(Listado, "^[A-Za-z0-9_]*$")) return false;
            return true;
        }
        /*----------------------------------------------------------------------------
        'Sub procedimiento que agrega atributo a un elemento del xml
        '---------------------------------------------------------------------------*/
        private static void AgregaAtributo(string obligatorio,string tipo, ref XmlDocument CCXml, ref XmlNode nodo, string atributo, string valor, string EspacioDeNombres)
        {
            // "0.00" rounds to two decimals using the current culture: 1234.5 becomes "1234.50"
            // and 7 becomes "7.00". This runs before the optional check, so a "$" value must
            // always parse as a number.
            if (tipo == "$") valor = string.Format("{0:0.00}", Convert.ToDouble(valor)); //Cantidad monetaria
            // Cleaning runs before Agregar, so a value made only of spaces or control characters
            // counts as empty, and an optional attribute is dropped.
            valor = QuitarCharInvalidos(valor);//Caracteres invalidos
            //Agregar

            if (Agregar(obligatorio,tipo, valor) == "SI")
            {
                XmlAttribute Attrib;
                if (atributo == "xsi:schemaLocation")
                {
                    Attrib = CCXml.CreateAttribute("xsi", "schemaLocation", EspacioDeNombres);
                }
                else
                {
                    // A name with a colon is split into prefix and local name, and the xmlns:
                    // attributes end up as namespace declarations this way.
                    Attrib = CCXml.CreateAttribute(atributo);
                }
                Attrib.Value = valor;

                nodo.Attributes.Append(Attrib);
            }

        }
        /*----------------------------------------------------------------------------
        'Función que regresa si debe agregarse o no
        '---------------------------------------------------------------------------*/
        private static string Agregar(string obligatorio,string tipo, string valor)
        {
            //Variables
            string Resultado = "SI";

            //Iniciamos
            if (obligatorio == "S") Resultado = "SI";
            else
            {
                //Requerido?
                switch (tipo)
                {
                    // For optional values, every kind drops an empty value; N and $ also drop a
                    // value that parses to zero.
                    case "C":
                        if (valor.Length == 0) Resultado = "NO";
                        break;
                    // The text must parse as a number: "0", "00" and "0.0" are dropped, while
                    // "A-3" throws FormatException. A kind not listed keeps the default "SI".
                    case "N":
                        if (valor.Length == 0) Resultado = "NO";
                        else if (Convert.ToDouble(valor) == 0) Resultado = "NO";
                        break;
                    case "D":
                        if (valor.Length == 0) Resultado = "NO";
                        break;
                    case "$":
                        if (valor.Length == 0) Resultado = "NO";
                        else if (Convert.ToDouble(valor) == 0) Resultado = "NO";
                        break;
                }
            }

            // Returns the strings "SI" or "NO", which AgregaAtributo compares against "SI".
            return Resultado;
        }
        /*----------------------------------------------------------------------------
        'Función que reemplaza caracteres invalidos de XML
        '---------------------------------------------------------------------------*/
        private static string QuitarCharInvalidos(string dato)
        {
            //Variables
            string Anterior = "";
            string Car = "";
            string Resultado = "";
            int i = 0;
            char caracter;
            int caracter_int;


            // Trimming first means leading and trailing spaces never reach the loop.
            dato = dato.Trim();

            for (i = 0; i <= dato.Length - 1; i++)
            {

                //Conversión de caracter
                Car = dato.Substring(i, 1);
                switch (Car)
                {
                    default:
                        caracter = System.Convert.ToChar(Car);
                        caracter_int = caracter;
                        // DEL (127) and the control codes 0 to 31, including tab, carriage return
                        // and line feed, are removed. For example, "Calle\tUno" becomes
                        // "CalleUno".
                        if (caracter_int == 127)
                        {
                            Car = "";
                        }
                        else
                        {
                            if (caracter_int >= 0 && caracter_int <= 31)
                            {
                                Car = "";
                            }
                        }
                        break;
                }
                //Quitar doble espacio
                if (!(Anterior == " " && Car == " "))
                {
                    // A space that directly follows a kept space is skipped, so "Calle   Uno"
                    // becomes "Calle Uno".
                    Resultado += Car;
                }
                Anterior = Car;
            }
            return Resultado;
        }
        /*----------------------------------------------------------------------------
        ' Función que modifica La columna Folio,guarda el XML, y cambia el estado a facturado
        '---------------------------------------------------------------------------*/
        private void ActualizarFolio(String IdDocumento, byte[] ArchivoXml, DataTable dtEmpresa, String Listado)
        {
            //Variables
            clsAccesoDatos dbConexion = new clsAccesoDatos();
            // Marks the document Facturado and copies three columns from the company's first row
            // into Certificado, Sello and NoCertificado. Single quotes are doubled so each value
            // stays inside its SQL string literal. The following statement passes the XML bytes as
            // the @Datos parameter, not as inline text.
            dbConexion.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " SET EstadoDocumento='Facturado',Certificado='" + dtEmpresa.Rows[0]["CadenaAprobacion"].ToString().Replace("'", "''") + "',Sello='" + dtEmpresa.Rows[0]["FechaAprobacion"].ToString().Replace("'", "''") + "',NoCertificado='" + dtEmpresa.Rows[0]["NumeroAprobacion"].ToString().Replace("'", "''") + "' WHERE Id=" + IdDocumento, "");//Modificación 

            //Creación de xml
            dbConexion.InsertarArchivo("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " SET ArchivoXml=@Datos WHERE Id=" + IdDocumento, ArchivoXml);
        }

    }
}
