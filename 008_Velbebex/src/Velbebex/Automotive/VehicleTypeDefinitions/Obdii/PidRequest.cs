/*
 * Reads a service number and PID pair from the child values of a definition-tree node, rejecting
 * unreadable input with VehicleTypeDefinitionInvalidException; it is the base of the other PID
 * request types.
 */
using System;
using QuavoRix;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii
{
    public class PidRequest
    {
        private readonly int serviceNumber;

        private readonly int pid;

        public PidRequest(Velbebex.Automotive.VehicleTypeDefinitionTrees.NamedNode parentNode)
        {
            Velbebex.Automotive.VehicleTypeDefinitionHandling.ChildNodes nodes = parentNode.ChildNodes;
            string serviceText = nodes.GetNodeValue("ServiceNumber");
            string pidText;
            System.Nullable<int> parsedPid;
            // ServiceNumber is optional: absent means service 1, but a value that is present and
            // unparseable is an error, never a silent default.
            if (serviceText != null)
            {
                // Passing a null default makes a parse failure show up as a result with no
                // HasValue.
                System.Nullable<int> parsedService = QuavoRix.ParsingWithDefaultValue.FromHexOrDecimalToIn32OrDefault(serviceText, default(System.Nullable<int>));
                if (!parsedService.HasValue)
                {
                    throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("Service number not understood (" + serviceText + ") in " + parentNode.Name + ".");
                }

                this.serviceNumber = parsedService.Value;
            }
            else
            {
                this.serviceNumber = 1;
            }

            // Pid has no default, so a missing value throws immediately, naming the node. For
            // example, ServiceNumber absent and Pid parsed to 12 gives ServiceNumber 1 and Pid 12.
            pidText = nodes.GetNodeValue("Pid") ?? throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("Required PID value missing in " + parentNode.Name + ".");
            parsedPid = QuavoRix.ParsingWithDefaultValue.FromHexOrDecimalToIn32OrDefault(pidText, default(System.Nullable<int>));
            if (!parsedPid.HasValue)
            {
                throw new Velbebex.Automotive.Exceptions.VehicleTypeDefinitionInvalidException("PID value not understood (" + pidText + ") in " + parentNode.Name + ".");
            }

            pid = parsedPid.Value;
        }

        public int ServiceNumber => this.serviceNumber;

        public int Pid => pid;
    }
}
