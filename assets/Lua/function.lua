-- Small helpers shared by the game's scripts.

-- A function that calls method with obj as self, e.g. as a YZEvent handler.
function handler(obj, method)
    return function(...)
        return method(obj, ...)
    end
end

-- print with string.format.
function printf(fmt, ...)
    print(string.format(fmt, ...))
end
