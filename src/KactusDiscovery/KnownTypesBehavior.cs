namespace KactusDiscovery {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ServiceModel.Description;

    /// <summary>
    /// Mono 6.8 drops the types an operation declares with ServiceKnownType before they reach the
    /// serializer of a synchronous operation, so an object[] carried as object fails there. This
    /// behavior hands the operation's known types to the serializer again; on .NET Framework they
    /// are already there and nothing changes.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior {
        private readonly OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation) {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes) {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
        }

        /// <summary>
        /// Puts the behavior on every operation of the endpoint; call it before the channel or host opens.
        /// </summary>
        public static void Apply(ServiceEndpoint endpoint) {
            foreach (var operation in endpoint.Contract.Operations) {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
