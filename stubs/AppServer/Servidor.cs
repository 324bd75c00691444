// Stand-in for the application server that KNmIcche reaches over its session channel; the real
// server is a program of its own and is not rebuilt here. It speaks the .NET Message Framing of
// NetTcpBinding(SecurityMode.None) on 127.0.0.1 and answers each IKNmIccheWCF call through Sesion.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using KNmIccheBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// Listens on 127.0.0.1 and serves each connection, one session, on its own thread. A
    /// connection that sends nothing for the idle time is closed, as the real server ends an idle
    /// session.
    /// </summary>
    public class Servidor : IDisposable
    {
        /// <summary>
        /// Records of each provider, shared by all sessions. Lock it before use.
        /// </summary>
        internal readonly Dictionary<string, List<object>> Registros = new Dictionary<string, List<object>>();
        /// <summary>
        /// Params that each provider's last AS_GetRecords sent. Guarded by the lock of Registros.
        /// </summary>
        internal readonly Dictionary<string, object[]> Parametros = new Dictionary<string, object[]>();
        readonly TcpListener escucha;
        readonly int segundosInactividad;
        static readonly string Espacio = typeof(IKNmIccheWCF).GetCustomAttribute<ServiceContractAttribute>().Namespace;

        Servidor(int puerto, int segundosInactividad)
        {
            escucha = new TcpListener(IPAddress.Loopback, puerto);
            this.segundosInactividad = segundosInactividad;
        }

        /// <summary>
        /// The port it listens on.
        /// </summary>
        public int Puerto
        {
            get { return ((IPEndPoint)escucha.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Starts listening on the port (0 for any free one); Dispose stops it.
        /// </summary>
        public static Servidor Iniciar(int puerto, int segundosInactividad)
        {
            Servidor servidor = new Servidor(puerto, segundosInactividad);
            servidor.escucha.Start();
            new Thread(servidor.Aceptar) { IsBackground = true }.Start();
            return servidor;
        }

        public static void Main(string[] args)
        {
            Servidor servidor = Iniciar(int.Parse(args[0]), args.Length > 1 ? int.Parse(args[1]) : 600);
            Console.WriteLine("Servidor listo en net.tcp://127.0.0.1:" + servidor.Puerto + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            escucha.Stop();
        }

        void Aceptar()
        {
            try
            {
                while (true)
                {
                    TcpClient cliente = escucha.AcceptTcpClient();
                    new Thread(() => Atender(cliente)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Dispose stopped the listener.
            }
        }

        /// <summary>
        /// Reads the framing records of one connection and answers each sized envelope, until the
        /// end record, the idle time or the client's close.
        /// </summary>
        void Atender(TcpClient cliente)
        {
            using (cliente)
            {
                NetworkStream red = cliente.GetStream();
                red.ReadTimeout = segundosInactividad * 1000;
                BinaryReader lector = new BinaryReader(red);
                BinaryWriter escritor = new BinaryWriter(red);
                MessageEncoder codificador = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
                BufferManager memoria = BufferManager.CreateBufferManager(0, int.MaxValue);
                Sesion sesion = new Sesion(this);
                try
                {
                    while (true)
                    {
                        switch (lector.ReadByte())
                        {
                            case 0x00: lector.ReadBytes(2); break;
                            case 0x01: lector.ReadByte(); break;
                            case 0x02: lector.ReadBytes(lector.Read7BitEncodedInt()); break;
                            case 0x03: lector.ReadByte(); break;
                            case 0x0C: escritor.Write((byte)0x0B); break;
                            case 0x06:
                                byte[] entrada = lector.ReadBytes(lector.Read7BitEncodedInt());
                                Message pedido = codificador.ReadMessage(new ArraySegment<byte>(entrada), memoria);
                                ArraySegment<byte> salida = codificador.WriteMessage(Despachar(sesion, pedido, codificador.MessageVersion), int.MaxValue, memoria);
                                escritor.Write((byte)0x06);
                                escritor.Write7BitEncodedInt(salida.Count);
                                escritor.Write(salida.Array, salida.Offset, salida.Count);
                                break;
                            case 0x07: escritor.Write((byte)0x07); return;
                            default: return;
                        }
                    }
                }
                catch (IOException)
                {
                    // Idle time passed or the client went away.
                }
            }
        }

        /// <summary>
        /// Calls the IKNmIccheWCF method that the request's Action names on the session and builds
        /// its reply, or a fault with the reason of the exception it threw.
        /// </summary>
        static Message Despachar(Sesion sesion, Message pedido, MessageVersion version)
        {
            string accion = pedido.Headers.Action;
            MethodInfo metodo = typeof(IKNmIccheWCF).GetMethod(accion.Substring(accion.LastIndexOf('/') + 1));
            ParameterInfo[] parametros = metodo.GetParameters();
            object[] valores = new object[parametros.Length];
            using (XmlDictionaryReader cuerpo = pedido.GetReaderAtBodyContents())
            {
                cuerpo.ReadStartElement(metodo.Name, Espacio);
                for (int i = 0; i < parametros.Length; i++)
                {
                    if (!parametros[i].IsOut) valores[i] = Serializador(parametros[i].ParameterType, parametros[i].Name).ReadObject(cuerpo);
                }
            }
            Message respuesta;
            try
            {
                if (sesion.Usuario == null && metodo.Name != "ProgramLogin" && metodo.Name != "BuscarFechaServidor")
                {
                    throw new FaultException("Sesion no iniciada");
                }
                object resultado = metodo.Invoke(sesion, BindingFlags.DoNotWrapExceptions, null, valores, null);
                respuesta = Message.CreateMessage(version, accion + "Response", new Respuesta(metodo, resultado, valores));
            }
            catch (Exception exc)
            {
                respuesta = Message.CreateMessage(version, new FaultCode("Receiver"), exc.Message, "http://www.w3.org/2005/08/addressing/soap/fault");
            }
            respuesta.Headers.RelatesTo = pedido.Headers.MessageId;
            return respuesta;
        }

        /// <summary>
        /// Reads and writes one element of a body, of the given type and name.
        /// </summary>
        static DataContractSerializer Serializador(Type tipo, string nombre)
        {
            return new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre, Espacio, new[] { typeof(object[]) });
        }

        /// <summary>
        /// Body of a reply: the method's Response wrapper, holding its Result when not void, then
        /// each out and ref parameter by name.
        /// </summary>
        class Respuesta : BodyWriter
        {
            readonly MethodInfo metodo;
            readonly object resultado;
            readonly object[] valores;

            public Respuesta(MethodInfo metodo, object resultado, object[] valores) : base(true)
            {
                this.metodo = metodo;
                this.resultado = resultado;
                this.valores = valores;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter escritor)
            {
                escritor.WriteStartElement(metodo.Name + "Response", Espacio);
                if (metodo.ReturnType != typeof(void))
                {
                    Serializador(metodo.ReturnType, metodo.Name + "Result").WriteObject(escritor, resultado);
                }
                ParameterInfo[] parametros = metodo.GetParameters();
                for (int i = 0; i < parametros.Length; i++)
                {
                    if (parametros[i].ParameterType.IsByRef) Serializador(parametros[i].ParameterType, parametros[i].Name).WriteObject(escritor, valores[i]);
                }
                escritor.WriteEndElement();
            }
        }
    }
}
