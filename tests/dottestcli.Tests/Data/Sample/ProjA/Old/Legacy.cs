// Not valid C#, so any build that compiled this file would fail.
this file is not compiled: the project removes Old/**
