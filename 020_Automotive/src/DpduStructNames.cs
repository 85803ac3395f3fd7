// The Iso22900 classes name the native structs by their D-PDU API (ISO 22900-2) names; the structs
// are declared in this folder under other names, with the same layout field by field. These
// aliases join the two.
global using ComParamStruct = PduParameterValue;
global using ComPrimitiveStruct = NativeRequest;
global using ErrorStruct = ErrorEvent;
global using EventItemStruct = DualBufferInfo;
global using ResourceEventStruct = PinRecord;
global using TransmitFlagsStruct = UInt32Marshal;
global using UniqueRespIdEntry = MarshalBlock;
global using UniqueRespIdTable = ResponseArrayHolder;
