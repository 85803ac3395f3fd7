#!/bin/sh
# Setup step for the vehicle-interface stand-ins (stubs/native): registers the J2534 PassThru library
# (libj2534sim.so) under HKLM\SOFTWARE\PassThruSupport.04.04 and the D-PDU API root description file
# under HKLM\SOFTWARE\D-PDU API in Mono's registry (the folder MONO_REGISTRY_PATH names, else
# /etc/mono/registry), and writes that root file into <output>/dpdu.
# Usage: vehicle-interfaces-setup.sh <output folder holding libj2534sim.so and dpdu/>
set -e
out=$(cd "${1:?output folder}" && pwd)
software="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software"
mkdir -p "$software/passthrusupport.04.04/velbebex sim" "$software/d-pdu api"
cat > "$software/passthrusupport.04.04/velbebex sim/values.xml" <<EOF
<values>
<value name="Name" type="string">Velbebex Sim</value>
<value name="Vendor" type="string">Velbebex</value>
<value name="FunctionLibrary" type="string">$out/libj2534sim.so</value>
<value name="ConfigApplication" type="string"></value>
</values>
EOF
cat > "$out/dpdu/RDF.xml" <<EOF
<MVCI_PDU_API_ROOT MVCI_PART2_STANDARD_VERSION="2.2.0">
  <MVCI_PDU_API>
    <SHORT_NAME>VELBEBEX_SIM_DPDU</SHORT_NAME>
    <DESCRIPTION>Simulated MVCI protocol module</DESCRIPTION>
    <SUPPLIER_NAME>Velbebex</SUPPLIER_NAME>
    <LIBRARY_FILE URI="file://$out/dpdu/libdpdusim.so"/>
    <MODULE_DESCRIPTION_FILE URI="file://$out/dpdu/MDF.xml"/>
    <CABLE_DESCRIPTION_FILE URI="file://$out/dpdu/CDF.xml"/>
  </MVCI_PDU_API>
</MVCI_PDU_API_ROOT>
EOF
cat > "$software/d-pdu api/values.xml" <<EOF
<values>
<value name="Root File" type="string">$out/dpdu/RDF.xml</value>
</values>
EOF
