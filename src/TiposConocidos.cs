using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Mono leaves an operation's ServiceKnownType types (object[] in this contract) out of the
    /// serializer of a synchronous operation; this behaviour hands them on, so that arrays sent as
    /// object (OwnerData, Params, the MIDAS results) can be written and read.
    /// </summary>
    public class TiposConocidos : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operacion;

        private TiposConocidos(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operacion.KnownTypes).ToList());
        }

        /// <summary>Puts this behaviour in place of the default serializer behaviour of each operation.</summary>
        public static void Aplicar(ContractDescription contrato)
        {
            foreach (OperationDescription operacion in contrato.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new TiposConocidos(operacion));
            }
        }
    }
}
