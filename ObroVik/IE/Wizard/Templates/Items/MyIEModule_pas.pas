namespace $RootNamespace$;

interface

uses
  System.Runtime.InteropServices;

type
  /// <summary>
  /// An Internet Explorer module of the add-on.
  /// </summary>
  [ComVisible(true), Guid('$ClassGuid$')]
  $ClassName$ = public class(ObroVik.IE.ADXIEModule)
  public
    constructor;
  end;

implementation

constructor $ClassName$;
begin
end;

end.
