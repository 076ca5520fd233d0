Stand-in form file: the stand-in SCADA system needs no form definitions.
