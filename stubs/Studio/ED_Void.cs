// Stand-in for the studio's shared delegate types (the studio's shared library, not shipped with the project).
public delegate void ED_Void();
